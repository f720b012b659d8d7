// Stand-in for UnityEngine.Collider/BoxCollider/SphereCollider/CapsuleCollider/MeshCollider/Rigidbody (Unity engine): shapes as oriented boxes or spheres, simple rigid-body integration.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Models colliders as oriented boxes or spheres in the transform's space, for ray and sphere
    /// casts, and gives Rigidbody a simple fixed-step integration of gathered forces, gravity and
    /// drag.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

        // Shapes other than spheres are a box in the collider's local space.
        internal virtual bool IsSphere => false;
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        internal Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, local);
        internal Vector3 DirToWorld(Vector3 local) => transform.rotation * Vector3.Scale(transform.lossyScale, local);
        internal Vector3 ToLocal(Vector3 world) => DivScale(Quaternion.Inverse(transform.rotation) * (world - transform.position));
        internal Vector3 DirToLocal(Vector3 world) => DivScale(Quaternion.Inverse(transform.rotation) * world);
        Vector3 DivScale(Vector3 v)
        {
            Vector3 s = transform.lossyScale;
            return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
        }

        internal virtual Vector3 WorldCenter => ToWorld(LocalBox.center);
        internal virtual float WorldRadius => 0f;

        public Bounds bounds
        {
            get
            {
                if (IsSphere)
                {
                    float r = WorldRadius;
                    return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
                }
                Bounds lb = LocalBox;
                var b = new Bounds(ToWorld(lb.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(ToWorld(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);

        // Closest point of the shape to p (p itself when inside).
        internal Vector3 ClosestPoint(Vector3 p)
        {
            if (IsSphere)
            {
                Vector3 d = p - WorldCenter;
                float r = WorldRadius;
                return d.sqrMagnitude <= r * r ? p : WorldCenter + d.normalized * r;
            }
            return ToWorld(LocalBox.ClosestPoint(ToLocal(p)));
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Cast(ray, 0f, maxDistance, out hitInfo);

        // Ray (radius 0) or swept sphere against the shape; the sphere inflates the shape by its radius.
        internal bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            if (IsSphere)
            {
                Vector3 c = WorldCenter, oc = ray.origin - c;
                float r = WorldRadius + radius, bq = Vector3.Dot(oc, ray.direction), cq = oc.sqrMagnitude - r * r;
                float disc = bq * bq - cq;
                if (disc < 0f) return false;
                float t = -bq - (float)Math.Sqrt(disc);
                // A ray or sphere whose start already lies inside the sphere counts as a hit at
                // distance 0, with the normal facing back along the ray. Unity's Raycast and
                // SphereCast do not report colliders they start inside.
                if (t < 0f) t = cq <= 0f ? 0f : -1f;
                if (t < 0f || t > maxDistance) return false;
                Vector3 centerAt = ray.GetPoint(t);
                Vector3 n = t == 0f ? -ray.direction : (centerAt - c).normalized;
                hit = new RaycastHit { point = centerAt - n * radius, normal = n, distance = t, collider = this };
                return true;
            }
            Bounds lb = LocalBox;
            Vector3 s = transform.lossyScale;
            // A swept sphere is tested against the box grown by its radius on every side, so the
            // corners stay square. Unity tests against the rounded shape, so near an edge or
            // corner this stub can report a hit that Unity would miss, or report it earlier.
            if (radius > 0f)
                lb.Expand(new Vector3(s.x != 0 ? 2 * radius / Math.Abs(s.x) : 0, s.y != 0 ? 2 * radius / Math.Abs(s.y) : 0, s.z != 0 ? 2 * radius / Math.Abs(s.z) : 0));
            Vector3 lo = ToLocal(ray.origin), ld = DirToLocal(ray.direction);
            float len = ld.magnitude;
            if (len == 0f) return false;
            float lt;
            if (!lb.IntersectRay(new Ray(lo, ld), out lt)) return false;
            lt = Math.Max(lt, 0f);
            Vector3 lp = lo + ld / len * lt;
            Vector3 wp = ToWorld(lp);
            float dist = Vector3.Distance(ray.origin, wp);
            if (dist > maxDistance) return false;
            Vector3 rel = lp - lb.center, ext = lb.extents, ln = Vector3.zero;
            int axis = 0;
            float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float f = ext[i] > 0 ? Math.Abs(rel[i]) / ext[i] : 0f;
                if (f > best) { best = f; axis = i; }
            }
            ln[axis] = rel[axis] >= 0 ? 1f : -1f;
            Vector3 wn = transform.rotation * DivInv(ln, s);
            wn = wn.sqrMagnitude > 0 ? wn.normalized : -ray.direction;
            hit = new RaycastHit { point = wp - wn * radius, normal = wn, distance = dist, collider = this };
            return true;
        }

        static Vector3 DivInv(Vector3 n, Vector3 s) =>
            new Vector3(s.x != 0 ? n.x / s.x : n.x, s.y != 0 ? n.y / s.y : n.y, s.z != 0 ? n.z / s.z : n.z);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 extents { get => size * 0.5f; set => size = value * 2f; }
        internal override Bounds LocalBox => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override bool IsSphere => true;
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * radius * 2f);
        internal override float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    // Approximated by its bounding box along the chosen axis (0 = x, 1 = y, 2 = z).
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds LocalBox
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2f;
                size[direction] = Math.Max(height, radius * 2f);
                return new Bounds(center, size);
            }
        }
    }

    // Approximated by the bounding box of its mesh (the MeshFilter's when none is set), else a unit box.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        internal override Bounds LocalBox
        {
            get
            {
                Mesh m = sharedMesh;
                if (m == null)
                {
                    var mf = GetComponent<MeshFilter>();
                    if (mf != null) m = mf.sharedMesh;
                }
                if (m == null || m.vertexCount == 0) return base.LocalBox;
                if (m.bounds.size != Vector3.zero) return m.bounds;
                Vector3[] v = m.vertices;
                var b = new Bounds(v[0], Vector3.zero);
                foreach (var p in v) b.Encapsulate(p);
                return b;
            }
        }
    }

    public class Rigidbody : Component
    {
        Vector3 accel, instant, angAccel, angInstant, movePos;
        Quaternion moveRot;
        bool hasMove, hasTurn, sleeping;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool freezeRotation { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // Forces gather until the next physics step, as in Unity; Force/Acceleration act over that step.
        // Torque uses the mass as a stand-in for the inertia tensor.
        static void Gather(Vector3 f, ForceMode mode, float mass, ref Vector3 acc, ref Vector3 inst)
        {
            switch (mode)
            {
                case ForceMode.Force: acc += f / mass; break;
                case ForceMode.Acceleration: acc += f; break;
                case ForceMode.Impulse: inst += f / mass; break;
                default: inst += f; break;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Gather(force, mode, mass, ref accel, ref instant);
            sleeping = false;
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Gather(torque, mode, mass, ref angAccel, ref angInstant);
            sleeping = false;
        }
        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddTorque(new Vector3(x, y, z), mode);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);
        public void AddForceAtPosition(Vector3 force, Vector3 pos, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(pos - worldCenterOfMass, force), mode);
        }

        // Force falls off linearly with distance; the upwards modifier lowers the apparent origin so the push lifts.
        public void AddExplosionForce(float force, Vector3 pos, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = worldCenterOfMass;
            float dist = Vector3.Distance(center, pos);
            if (radius > 0f && dist > radius) return;
            Vector3 d = center - (pos - Vector3.up * upwardsModifier);
            float scale = radius > 0f ? 1f - dist / radius : 1f;
            AddForce((d.sqrMagnitude > 0 ? d.normalized : Vector3.up) * force * scale, mode);
        }

        public void MovePosition(Vector3 p) { movePos = p; hasMove = true; }
        public void MoveRotation(Quaternion r) { moveRot = r; hasTurn = true; }
        public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() => sleeping;

        // One fixed step: MovePosition/MoveRotation apply; dynamic bodies integrate forces, gravity and drag.
        internal void Integrate(float dt, Vector3 gravity)
        {
            if (hasMove) { transform.position = movePos; hasMove = false; }
            if (hasTurn) { transform.rotation = moveRot; hasTurn = false; }
            Vector3 v = velocity + instant + accel * dt, w = angularVelocity + angInstant + angAccel * dt;
            accel = instant = angAccel = angInstant = Vector3.zero;
            if (isKinematic || sleeping) return;
            if (useGravity) v += gravity * dt;
            v *= Math.Max(0f, 1f - drag * dt);
            w *= Math.Max(0f, 1f - angularDrag * dt);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            if (freezeRotation) w = Vector3.zero;
            velocity = v;
            angularVelocity = w;
            transform.position += v * dt;
            if (w.sqrMagnitude > 0f)
                transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
        }
    }
}
