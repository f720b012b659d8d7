// Stand-in for UnityEngine.Physics/RaycastHit/Collision/ContactPoint (Unity engine): queries over the live colliders, bounds-overlap contacts and their messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Gives the collider's transform, unlike Unity, which gives the attached rigidbody's
        /// transform when there is one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
        public float separation { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        /// <summary>
        /// Uses the collider's object, unlike Unity, which gives the rigidbody's object and
        /// transform when the other collider has one.
        /// </summary>
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
        public Vector3 relativeVelocity { get; internal set; }
        /// <summary>
        /// Never set in this stub, so always zero, unlike Unity, which reports the contact's total
        /// impulse.
        /// </summary>
        public Vector3 impulse { get; internal set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool raycastsHitTriggers { get; set; } = true;

        sealed class RefPair : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b) => ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            public int GetHashCode((Collider, Collider) p) => RuntimeHelpers.GetHashCode(p.Item1) * 397 ^ RuntimeHelpers.GetHashCode(p.Item2);
        }

        static readonly RefPair pairComparer = new RefPair();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>(pairComparer);
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>(pairComparer);
        static readonly bool[,] ignoredLayers = new bool[32, 32];

        static List<Collider> Live(int mask, bool withTriggers)
        {
            var list = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                var c = (Collider)o;
                if (c.Live && (mask & (1 << c.gameObject.layer)) != 0 && (withTriggers || !c.isTrigger)) list.Add(c);
            }
            return list;
        }

        static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int mask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Live(mask, raycastsHitTriggers))
                if (c.Cast(ray, radius, maxDistance, out RaycastHit h)) hits.Add(h);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool First(Ray ray, float radius, float maxDistance, int mask, out RaycastHit hit)
        {
            var hits = Cast(ray, radius, maxDistance, mask);
            hit = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            First(ray, 0f, distance, layerMask, out hitInfo);
        public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            First(ray, 0f, distance, layerMask, out _);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            First(new Ray(origin, direction), 0f, distance, layerMask, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            First(new Ray(origin, direction), 0f, distance, layerMask, out _);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) =>
            First(new Ray(start, end - start), 0f, Vector3.Distance(start, end), layerMask, out hitInfo);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) => Linecast(start, end, out _, layerMask);

        /// <summary>
        /// Hits come back sorted nearest first here, while Unity leaves their order unspecified.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray, 0f, distance, layerMask).ToArray();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(new Ray(origin, direction), 0f, distance, layerMask).ToArray();

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            First(new Ray(origin, direction), radius, distance, layerMask, out hitInfo);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            First(ray, radius, distance, layerMask, out hitInfo);
        public static bool SphereCast(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            First(ray, radius, distance, layerMask, out _);
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(ray, radius, distance, layerMask).ToArray();
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(new Ray(origin, direction), radius, distance, layerMask).ToArray();

        /// <summary>
        /// Triggers are always included here; Unity's overlap queries take a trigger-interaction
        /// argument, which by default follows raycastsHitTriggers.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var result = new List<Collider>();
            foreach (var c in Live(layerMask, true))
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) result.Add(c);
            return result.ToArray();
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (var c in Live(layerMask, true))
                if ((c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) return true;
            return false;
        }

        static (Collider, Collider) Key(Collider a, Collider b) =>
            RuntimeHelpers.GetHashCode(a) <= RuntimeHelpers.GetHashCode(b) ? (a, b) : (b, a);

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
        }
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { ignoredLayers[a, b] = ignoredLayers[b, a] = ignore; }
        public static bool GetIgnoreLayerCollision(int a, int b) => ignoredLayers[a, b];

        static bool Overlap(Collider a, Collider b, out Vector3 normal, out Vector3 point, out float depth)
        {
            normal = Vector3.up; point = Vector3.zero; depth = 0f;
            if (a.IsSphere && b.IsSphere)
            {
                Vector3 d = a.WorldCenter - b.WorldCenter;
                float r = a.WorldRadius + b.WorldRadius, m = d.magnitude;
                if (m > r) return false;
                normal = m > 0 ? d / m : Vector3.up;
                depth = r - m;
                point = b.WorldCenter + normal * b.WorldRadius;
                return true;
            }
            if (a.IsSphere != b.IsSphere)
            {
                Collider s = a.IsSphere ? a : b, o = a.IsSphere ? b : a;
                Vector3 c = s.WorldCenter, p = o.ClosestPoint(c), d = c - p;
                float r = s.WorldRadius, m = d.magnitude;
                if (m > r) return false;
                Vector3 n = m > 0 ? d / m : (c - o.bounds.center).normalized;
                if (n.sqrMagnitude == 0) n = Vector3.up;
                normal = a.IsSphere ? n : -n;
                depth = r - m;
                point = p;
                return true;
            }
            Bounds ba = a.bounds, bb = b.bounds;
            if (!ba.Intersects(bb)) return false;
            Vector3 amin = ba.min, amax = ba.max, bmin = bb.min, bmax = bb.max;
            depth = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float push = bmax[i] - amin[i], pull = amax[i] - bmin[i];
                float dd = Math.Min(push, pull);
                if (dd < depth)
                {
                    depth = dd;
                    normal = Vector3.zero;
                    normal[i] = push < pull ? 1f : -1f;
                }
            }
            point = (Vector3.Max(amin, bmin) + Vector3.Min(amax, bmax)) * 0.5f;
            return true;
        }

        static void Send(Collider c, string message, object arg)
        {
            if (c == null) return;
            GameObject go = c.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb.gameObject != null) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Collision Make(Collider self, Collider other, Vector3 normal, Vector3 point, float depth)
        {
            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            Vector3 vs = rs != null ? rs.velocity : Vector3.zero, vo = ro != null ? ro.velocity : Vector3.zero;
            return new Collision
            {
                collider = other,
                relativeVelocity = vs - vo,
                contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other, separation = -depth } }
            };
        }

        // One fixed step: move bodies, find overlapping pairs (one side with a rigidbody; collisions need a
        // dynamic one), push dynamic bodies apart, then send Enter/Stay/Exit for triggers and collisions.
        internal static void Step(float dt)
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                var rb = (Rigidbody)o;
                if (rb != null && rb.gameObject.activeInHierarchy) rb.Integrate(dt, gravity);
            }

            List<Collider> all = Live(AllLayers, true);
            int count = all.Count;
            var rbs = new Rigidbody[count];
            var boxes = new Bounds[count];
            for (int i = 0; i < count; i++)
            {
                rbs[i] = all[i].attachedRigidbody;
                boxes[i] = all[i].bounds;
            }

            var now = new HashSet<(Collider, Collider)>(pairComparer);
            var events = new List<Action>();
            for (int i = 0; i < count; i++)
            {
                if (rbs[i] == null) continue;
                for (int j = 0; j < count; j++)
                {
                    if (j == i || (rbs[j] != null && j < i) || !boxes[i].Intersects(boxes[j])) continue;
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = rbs[i], rb = rbs[j];
                    if (ReferenceEquals(ra, rb) || !ra.detectCollisions || (rb != null && !rb.detectCollisions)) continue;
                    if (ignoredLayers[a.gameObject.layer, b.gameObject.layer] || ignored.Contains(Key(a, b))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynA = !ra.isKinematic, dynB = rb != null && !rb.isKinematic;
                    if (!trigger && !dynA && !dynB) continue;
                    if (!Overlap(a, b, out Vector3 n, out Vector3 p, out float depth)) continue;

                    var key = Key(a, b);
                    now.Add(key);
                    bool was = touching.Contains(key);
                    if (trigger)
                    {
                        string msg = was ? "OnTriggerStay" : "OnTriggerEnter";
                        events.Add(() => { Send(a, msg, b); Send(b, msg, a); });
                        continue;
                    }
                    if (depth > 0f)
                    {
                        float shareA = dynA && dynB ? 0.5f : dynA ? 1f : 0f;
                        if (dynA) Separate(ra, n, depth * shareA);
                        if (dynB) Separate(rb, -n, depth * (1f - shareA));
                    }
                    Collision ca = Make(a, b, n, p, depth), cb = Make(b, a, -n, p, depth);
                    string cmsg = was ? "OnCollisionStay" : "OnCollisionEnter";
                    events.Add(() => { Send(a, cmsg, ca); Send(b, cmsg, cb); });
                }
            }
            foreach (var key in touching)
            {
                if (now.Contains(key)) continue;
                Collider a = key.Item1, b = key.Item2;
                if (a == null || b == null || !a.Live || !b.Live) continue;
                if (a.isTrigger || b.isTrigger)
                    events.Add(() => { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); });
                else
                    events.Add(() => { Send(a, "OnCollisionExit", Make(a, b, Vector3.zero, Vector3.zero, 0f)); Send(b, "OnCollisionExit", Make(b, a, Vector3.zero, Vector3.zero, 0f)); });
            }
            touching = now;
            foreach (var e in events) e();
        }

        // Moves a dynamic body out along the contact normal and removes its velocity into the contact.
        static void Separate(Rigidbody rb, Vector3 n, float depth)
        {
            rb.transform.position += n * depth;
            float into = Vector3.Dot(rb.velocity, n);
            if (into < 0f) rb.velocity -= n * into;
        }
    }
}
