// Stand-in for UnityEngine.Object/GameObject/Component/Behaviour/MonoBehaviour/ScriptableObject (Unity engine): object model, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal string objName = "";
        internal bool destroyed, isAsset;

        public string name
        {
            get => this is Component c ? c.go?.objName : objName;
            set { if (this is Component c) c.go.objName = value; else objName = value; }
        }

        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override int GetHashCode() => id;
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !this;
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// allowDestroyingAssets is dropped in this stub, so both overloads make the same call,
        /// whereas Unity refuses to destroy an asset and logs an error unless this argument is
        /// true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);
        /// <summary>
        /// This stub marks any GameObject or component's GameObject to be kept, with or without a
        /// parent; Unity applies DontDestroyOnLoad only to root GameObjects or components on them,
        /// and only warns for an object that has a parent.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            if (target is GameObject go) go.keep = true;
            else if (target is Component c) c.go.keep = true;
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, null, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Engine.Clone(original, position, rotation);

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.Live(type)) return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object[] FindObjectsOfType(Type type) => new List<Object>(Engine.Live(type)).ToArray();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Engine.Live(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool selfActive = true, keep;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            objName = name;
            Engine.Register(this);
            tr = (Transform)Engine.Attach(this, typeof(Transform));
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when a tag not
        /// defined in the project's tag list is assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (tr.par == null || tr.par.go.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value) => Engine.SetActive(this, value);
        public bool CompareTag(string tag) => this.tag == tag;

        public Renderer renderer => GetComponent<Renderer>();
        public AudioSource audio => GetComponent<AudioSource>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Animation animation => GetComponent<Animation>();
        public Collider collider => GetComponent<Collider>();
        public Camera camera => GetComponent<Camera>();
        public Light light => GetComponent<Light>();
        public GUIText guiText => GetComponent<GUIText>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
        public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();

        public T GetComponent<T>()
        {
            foreach (Component c in comps) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in comps) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }

        public T[] GetComponents<T>() => Collect<T>(false, false, true).ToArray();
        public Component[] GetComponents(Type type) => Collect<Component>(false, false, true, type).ToArray();

        public T GetComponentInChildren<T>()
        {
            List<T> all = Collect<T>(true, false, false);
            return all.Count > 0 ? all[0] : default;
        }

        public Component GetComponentInChildren(Type type)
        {
            List<Component> all = Collect<Component>(true, false, false, type);
            return all.Count > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() => Collect<T>(true, false, false).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(true, includeInactive, false).ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Collect<Component>(true, includeInactive, false, type).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.par)
            {
                if (!t.go.activeInHierarchy) continue;
                T c = t.go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        List<T> Collect<T>(bool children, bool includeInactive, bool self, Type type = null)
        {
            var list = new List<T>();
            Walk(this, children, includeInactive || self, type, list);
            return list;
        }

        static void Walk<T>(GameObject go, bool children, bool includeInactive, Type type, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.comps)
                if (c is T t && (type == null || type.IsInstanceOfType(c))) list.Add(t);
            if (children) foreach (Transform k in go.tr.kids) Walk(k.go, true, includeInactive, type, list);
        }

        public T AddComponent<T>() where T : Component => (T)Engine.Attach(this, typeof(T));
        public Component AddComponent(Type componentType) => Engine.Attach(this, componentType);

        public void SendMessage(string methodName) => Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, 0);
        public void SendMessage(string methodName, object value) => Engine.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, 0);
        public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, false, options, 0);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(this, methodName, value, true, options, 0);
        public void SendMessageUpwards(string methodName) => Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, -1);
        public void SendMessageUpwards(string methodName, object value) => Engine.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, -1);
        public void SendMessageUpwards(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, false, options, -1);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => Engine.Send(this, methodName, value, true, options, -1);
        public void BroadcastMessage(string methodName) => Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, 1);
        public void BroadcastMessage(string methodName, object parameter) => Engine.Send(this, methodName, parameter, true, SendMessageOptions.RequireReceiver, 1);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, null, false, options, 1);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => Engine.Send(this, methodName, parameter, true, options, 1);

        public static GameObject Find(string name) => Engine.FindByPath(name);

        /// <summary>
        /// A tag that is not defined simply matches nothing here and gives null, unlike Unity,
        /// which throws for an undefined tag.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects) if (!go.destroyed && go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.objects) if (!go.destroyed && go.activeInHierarchy && go.tag == tag) list.Add(go);
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool waiting;

        public Component() { go = Engine.constructing; }

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public string tag { get => go.tag; set => go.tag = value; }
        public bool active { get => go.active; set => go.active = value; }
        public bool CompareTag(string tag) => go.tag == tag;

        public Renderer renderer => go.GetComponent<Renderer>();
        public AudioSource audio => go.GetComponent<AudioSource>();
        public Rigidbody rigidbody => go.GetComponent<Rigidbody>();
        public Animation animation => go.GetComponent<Animation>();
        public Collider collider => go.GetComponent<Collider>();
        public Camera camera => go.GetComponent<Camera>();
        public Light light => go.GetComponent<Light>();
        public GUIText guiText => go.GetComponent<GUIText>();
        public ParticleSystem particleSystem => go.GetComponent<ParticleSystem>();
        public ParticleEmitter particleEmitter => go.GetComponent<ParticleEmitter>();

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName) => go.SendMessageUpwards(methodName);
        public void SendMessageUpwards(string methodName, object value) => go.SendMessageUpwards(methodName, value);
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => go.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName) => go.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => go.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => go.BroadcastMessage(methodName, parameter, options);
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true, live;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Engine.Refresh(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, pending;
        internal List<Coroutine> routines;

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo m = Engine.FindMethod(GetType(), methodName, 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartRoutine(this, Engine.CallNamed(this, methodName, value, 1) as IEnumerator, methodName);
        }

        public void StopCoroutine(string methodName) => Engine.StopRoutines(this, c => c.method == methodName);
        public void StopCoroutine(IEnumerator routine) => Engine.StopRoutines(this, c => c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopRoutines(this, c => c == routine);
        public void StopAllCoroutines() => Engine.StopRoutines(this, c => true);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Engine.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);
        public bool IsInvoking() => Engine.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.objName = "";
            Engine.CallNamed(so, "Awake", null, 0);
            Engine.CallNamed(so, "OnEnable", null, 0);
            return so;
        }

        public static ScriptableObject CreateInstance(string className) => CreateInstance(Engine.FindType(className));
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}
