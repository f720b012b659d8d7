// Stand-in for UnityEngine.Application/Time/Debug/PlayerPrefs/Resources/TextAsset/Screen/SystemInfo (Unity engine): simulated time, file-backed prefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Application
    {
        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>
        /// Always reports Android whatever the host is, where Unity returns the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => Engine.PersistentDataPath;
        public static string dataPath => Path.GetFullPath(AppContext.BaseDirectory).TrimEnd('/', '\\');
        public static int loadedLevel => Engine.loadedLevel;
        public static string loadedLevelName => Engine.loadedLevelName;
        public static int levelCount => Engine.Scenes.Count;

        public static void LoadLevel(string name)
        {
            if (Engine.Scenes.Contains(name)) Engine.nextLevel = name;
            else Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
        }

        public static void LoadLevel(int index)
        {
            if (index >= 0 && index < Engine.Scenes.Count) Engine.nextLevel = Engine.Scenes[index];
            else Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
        }

        /// <summary>
        /// Only logs the address; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.QuitRequested = true;
            Engine.Broadcast("OnApplicationQuit", null, 0);
        }
    }

    public static class Time
    {
        internal static double now, fixedNow, real, levelStart;
        internal static float dt;
        internal static bool inFixed;

        public static float time => (float)(inFixed ? fixedNow : now);
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => (float)fixedNow;
        /// <summary>
        /// Sums the unscaled steps passed to Advance, not the wall clock that Unity measures.
        /// </summary>
        public static float realtimeSinceStartup => (float)real;
        public static float timeSinceLevelLoad => (float)(now - levelStart);
        public static int frameCount { get; private set; }

        internal static void Advance(float unscaled)
        {
            frameCount++;
            real += unscaled;
            dt = unscaled * timeScale;
            now += dt;
        }

    }

    public static class Debug
    {
        public static bool isDebugBuild => Engine.DebugBuild;
        public static void Log(object message) => Engine.Log(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Engine.Log("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Engine.Log("Error: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception)
        {
            var sb = new StringBuilder("Exception: " + exception.GetType().FullName + ": " + exception.Message);
            foreach (string line in (exception.StackTrace ?? "").Split('\n'))
                if (line.Trim().Length > 0 && !line.Contains(" System.Reflection.")) sb.Append('\n').Append(line.TrimEnd('\r'));
            Engine.Log(sb.ToString());
        }

        public static void LogException(Exception exception, Object context) => LogException(exception);
        /// <summary>
        /// DrawLine, DrawRay and Break do nothing here; Unity draws the lines in the Scene view and
        /// Break pauses the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }

    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;

        static string FilePath => Path.Combine(Engine.PersistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                string path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        public static void Save()
        {
            Store s = Data;
            Directory.CreateDirectory(Engine.PersistentDataPath);
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, FilePath, true);
        }

        /// <summary>
        /// Every set writes the whole store to disk at once, where Unity writes only on Save or
        /// when the application quits.
        /// </summary>
        static void Set<T>(Dictionary<string, T> into, string key, T value)
        {
            Store s = Data;
            s.ints.Remove(key);
            s.floats.Remove(key);
            s.strings.Remove(key);
            into[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) => Set(Data.ints, key, value);
        public static void SetFloat(string key, float value) => Set(Data.floats, key, value);
        public static void SetString(string key, string value) => Set(Data.strings, key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Store s = Data;
            if (s.ints.Remove(key) | s.floats.Remove(key) | s.strings.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            loadedFrom = FilePath;
            Save();
        }
    }

    public class TextAsset : Object
    {
        byte[] data = new byte[0];

        public TextAsset() { }

        internal TextAsset(string name, byte[] bytes)
        {
            objName = name;
            data = bytes;
        }

        public byte[] bytes => data;

        public string text
        {
            get
            {
                bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(data, 3, data.Length - 3) : Encoding.UTF8.GetString(data);
            }
        }

        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Action<GameObject>> prefabs = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static void RegisterPrefab(string path, Action<GameObject> build)
        {
            prefabs[path] = build;
            built.Remove(path);
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            if (prefabs.TryGetValue(path, out Action<GameObject> build) &&
                (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                if (!built.TryGetValue(path, out GameObject go) || go == null)
                    built[path] = go = Engine.CreateAsset(Path.GetFileName(path), build);
                return type == typeof(Object) || type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            string key = path.ToLowerInvariant();
            if (loaded.TryGetValue((key, type), out Object cached) && cached != null) return cached;
            Object asset = null;
            if (type.IsAssignableFrom(typeof(TextAsset))) asset = LoadFile(path);
            else if (!type.IsAbstract) asset = Blank(type);
            if (asset == null) return null;
            asset.objName = Path.GetFileName(path);
            asset.isAsset = true;
            loaded[(key, type)] = asset;
            return asset;
        }

        static Object Blank(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            if (type.GetConstructor(Type.EmptyTypes) != null) return (Object)Activator.CreateInstance(type);
            return (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        static TextAsset LoadFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            var matches = new List<string>();
            foreach (string f in Directory.GetFiles(dir))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), file, StringComparison.OrdinalIgnoreCase)) matches.Add(f);
            if (matches.Count == 0) return null;
            matches.Sort(StringComparer.Ordinal);
            return new TextAsset(file, File.ReadAllBytes(matches[0]));
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = new List<Object>();
            foreach (GameObject go in Engine.objects.ToArray()) Add(go, type, list);
            foreach (Object o in Engine.assets.ToArray()) if (o is GameObject go) Add(go, type, list);
            foreach (Object o in loaded.Values) if (o != null && type.IsInstanceOfType(o)) list.Add(o);
            return list.ToArray();
        }

        static void Add(GameObject go, Type type, List<Object> list)
        {
            if (go.destroyed) return;
            if (type.IsInstanceOfType(go)) list.Add(go);
            foreach (Component c in go.comps) if (type.IsInstanceOfType(c)) list.Add(c);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<(string, Type), Object> pair in new List<KeyValuePair<(string, Type), Object>>(loaded))
                if (ReferenceEquals(pair.Value, assetToUnload)) loaded.Remove(pair.Key);
        }

        /// <summary>
        /// Nothing is unloaded, and the operation it returns is just a new instance.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public static class Screen
    {
        public static int width { get; private set; } = 800;
        public static int height { get; private set; } = 480;
        public static float dpi { get; set; } = 160f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Built from the persistent data path, so it changes when that path does, whereas
                // Unity takes an identifier from the device.
                byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(Engine.PersistentDataPath)));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static string deviceModel => "Stand-in Player";
        public static string deviceName => "player";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }
}
