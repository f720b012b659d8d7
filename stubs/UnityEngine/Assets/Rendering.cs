// Stand-in for UnityEngine renderers, meshes, materials, shaders, lights and text meshes (Unity engine): value holders, no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        readonly HashSet<Material> owned = new HashSet<Material>();
        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }
        public int lightmapIndex { get; set; } = -1;

        // Visible while enabled on an active object: there is no camera culling here.
        public bool isVisible => enabled && gameObject.activeInHierarchy;

        // Reading material(s) gives this renderer its own copy of a shared material, as Unity does.
        Material Own(int i)
        {
            if (mats[i] != null && !owned.Contains(mats[i]))
            {
                mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
                owned.Add(mats[i]);
            }
            return mats[i];
        }

        public Material material
        {
            get => mats.Length > 0 ? Own(0) : null;
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; if (value != null) owned.Add(value); }
        }

        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }

        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
            set { mats = (Material[])(value ?? new Material[0]).Clone(); foreach (var m in mats) if (m != null) owned.Add(m); }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])mats.Clone();
            set => mats = (Material[])(value ?? new Material[0]).Clone();
        }

        // World bounds of the object's mesh (a unit box at the object when it has none).
        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                var m = mf != null ? mf.sharedMesh : null;
                var local = m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
                var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var c = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    b.Encapsulate(transform.TransformPoint(c));
                }
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; private set; } = 1f;
        public float endWidth { get; private set; } = 1f;
        public Color startColor { get; private set; } = Color.white;
        public Color endColor { get; private set; } = Color.white;
        public int vertexCount => points.Length;
        public void SetVertexCount(int count) => Array.Resize(ref points, count);
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool autodestruct { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh shared;
        [NonSerialized] bool ownsMesh;  // an Instantiate copy makes its own mesh copy on first read
        public Mesh sharedMesh { get => shared; set { shared = value; ownsMesh = false; } }

        // Like Unity, reading mesh copies the shared mesh once (or makes an empty one) and keeps the copy.
        public Mesh mesh
        {
            get
            {
                if (!ownsMesh || shared == null)
                {
                    shared = shared != null ? shared.Copy() : new Mesh();
                    ownsMesh = true;
                }
                return shared;
            }
            set { shared = value; ownsMesh = value != null; }
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
        public int vertexCount => verts.Length;
        /// <summary>
        /// Unlike vertices, this and the other array properties below hand out the stored array
        /// itself. Writing into mesh.uv[i] therefore changes the mesh here, while Unity's getters
        /// return copies.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Color[] colors { get; set; } = new Color[0];
        /// <summary>
        /// Only set directly, by RecalculateBounds or by Clear. Assigning triangles or vertices
        /// leaves it as it was, whereas Unity recalculates the bounds when triangles are assigned.
        /// </summary>
        public Bounds bounds { get; set; }

        internal Mesh Copy() => new Mesh
        {
            name = name + " Instance", verts = verts, triangles = (int[])triangles.Clone(), uv = (Vector2[])uv.Clone(),
            uv2 = (Vector2[])uv2.Clone(), normals = (Vector3[])normals.Clone(), tangents = (Vector4[])tangents.Clone(),
            colors = (Color[])colors.Clone(), bounds = bounds
        };

        public void Clear()
        {
            verts = new Vector3[0]; triangles = new int[0]; uv = uv2 = new Vector2[0];
            normals = new Vector3[0]; tangents = new Vector4[0]; colors = new Color[0]; bounds = default;
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }

        // Area-weighted vertex normals from the triangles.
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            var t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                var f = Vector3.Cross(verts[t[i + 1]] - verts[t[i]], verts[t[i + 2]] - verts[t[i]]);
                n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }

        /// <summary>
        /// Empty: the vertex order is left as it is, while Unity reorders the mesh data.
        /// </summary>
        public void Optimize() { }
    }

    public class Shader : Object
    {
        public bool isSupported => true;
        /// <summary>
        /// Always gives a new shader with the asked name, even for a name no shader has. Unity
        /// returns null then. isSupported is fixed true.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; renderQueue = source.renderQueue; name = source.name;
            props = new Dictionary<string, object>(source.props);
        }

        T Get<T>(string key, T fallback) => props.TryGetValue(key, out var v) ? (T)v : fallback;
        /// <summary>
        /// True only for names already passed to a setter. Unity answers from the properties the
        /// shader declares, so _Color on a shader that has it is true before any SetColor.
        /// </summary>
        public bool HasProperty(string propertyName) => props.ContainsKey(propertyName);
        // Colors read before being set are white (the usual shader default for _Color/_TintColor).
        public Color GetColor(string propertyName) => Get(propertyName, Color.white);
        public void SetColor(string propertyName, Color color) => props[propertyName] = color;
        public float GetFloat(string propertyName) => Get(propertyName, 0f);
        public void SetFloat(string propertyName, float value) => props[propertyName] = value;
        public Texture GetTexture(string propertyName) => Get<Texture>(propertyName, null);
        public void SetTexture(string propertyName, Texture texture) => props[propertyName] = texture;
        public Vector2 GetTextureOffset(string propertyName) => Get(propertyName + "#offset", Vector2.zero);
        public void SetTextureOffset(string propertyName, Vector2 offset) => props[propertyName + "#offset"] = offset;
        public Vector2 GetTextureScale(string propertyName) => Get(propertyName + "#scale", Vector2.one);
        public void SetTextureScale(string propertyName, Vector2 scale) => props[propertyName + "#scale"] = scale;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
    }

    public class GUIElement : Behaviour { }

    public class GUIText : GUIElement
    {
        public string text { get; set; } = "";
        public Material material { get; set; }
        public Vector2 pixelOffset { get; set; }
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    public sealed class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = Color.black;
        public static Material skybox { get; set; }
    }
}
