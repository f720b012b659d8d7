// Stand-in for NGUI 2.x Localization and UILocalize (NGUI asset): "Key = Value" language files, PlayerPrefs "Language", OnLocalize.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
    static Localization mInstance;

    public string startingLanguage = "English";
    public TextAsset[] languages;
    Dictionary<string, string> mDictionary = new Dictionary<string, string>();
    string mLanguage;

    public static Localization instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = Object.FindObjectOfType(typeof(Localization)) as Localization;
                if (mInstance == null)
                {
                    GameObject go = new GameObject("_Localization");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<Localization>();
                }
            }
            return mInstance;
        }
    }

    // Setting a language loads its TextAsset (from languages, else Resources), saves it to PlayerPrefs
    // and sends OnLocalize through the scene; an unknown name clears the table.
    public virtual string currentLanguage
    {
        get { return mLanguage; }
        set
        {
            if (mLanguage == value) return;
            startingLanguage = value;
            if (!string.IsNullOrEmpty(value))
            {
                if (languages != null)
                    foreach (TextAsset asset in languages)
                        if (asset != null && asset.name == value) { Load(asset); return; }
                TextAsset txt = Resources.Load(value, typeof(TextAsset)) as TextAsset;
                if (txt != null) { Load(txt); return; }
            }
            mDictionary.Clear();
            PlayerPrefs.DeleteKey("Language");
        }
    }

    void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
            DontDestroyOnLoad(gameObject);
            currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
            if (string.IsNullOrEmpty(mLanguage) && languages != null && languages.Length > 0)
                currentLanguage = languages[0].name;
        }
        else Destroy(gameObject);
    }

    void OnEnable() { if (mInstance == null) mInstance = this; }
    void OnDestroy() { if (mInstance == this) mInstance = null; }

    void Load(TextAsset asset)
    {
        mLanguage = asset.name;
        PlayerPrefs.SetString("Language", mLanguage);
        mDictionary = Parse(asset.text);
        // OnLocalize is broadcast from every active root object in the scene, so any active
        // component with an OnLocalize(Localization) method gets it. NGUI instead sends it through
        // its UI roots only.
        foreach (Transform t in Object.FindObjectsOfType(typeof(Transform)))
            if (t.parent == null) t.gameObject.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
    }

    // One "Key = Value" pair per line; "//" starts a comment line; "\n" in a value is a line break.
    static Dictionary<string, string> Parse(string text)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        foreach (string raw in text.TrimStart('\uFEFF').Split('\n'))
        {
            string line = raw.Trim();
            int eq = line.IndexOf('=');
            if (line.StartsWith("//") || eq <= 0) continue;
            dict[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
        }
        return dict;
    }

    public string Get(string key)
    {
        string val;
        return mDictionary.TryGetValue(key, out val) ? val : key;
    }

    public static string Localize(string key) { return instance != null ? instance.Get(key) : key; }
}

public class UILocalize : MonoBehaviour
{
    public string key;
    string mLanguage;
    bool mStarted;

    void OnLocalize(Localization loc) { if (mLanguage != loc.currentLanguage) Localize(); }
    void OnEnable() { if (mStarted && Localization.instance != null) Localize(); }
    void Start() { mStarted = true; if (Localization.instance != null) Localize(); }

    // Writes the localized key to the UILabel (or sprite name of the UISprite) on this object.
    public virtual void Localize()
    {
        Localization loc = Localization.instance;
        UIWidget w = GetComponent<UIWidget>();
        UILabel lbl = w as UILabel;
        UISprite sp = w as UISprite;
        if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;
        string val = string.IsNullOrEmpty(key) ? "" : loc.Get(key);
        if (lbl != null)
        {
            UIInput input = NGUITools.FindInParents<UIInput>(lbl.gameObject);
            if (input != null && input.label == lbl) input.defaultText = val;
            else lbl.text = val;
        }
        else if (sp != null) sp.spriteName = val;
        mLanguage = loc.currentLanguage;
    }
}
