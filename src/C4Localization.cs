using UnityEngine;
using System;

/// <summary>
/// Localization Language Data
/// </summary>
[System.Serializable]
public class LocalData{
	public string localName;
	public string spriteName;
}

/// <summary>
/// A singleton class that manages the current language used in the game, and
/// also provides common functionalities in getting localized strings.
/// 
/// This class also load Font files from Resource so that we don't need to include
/// all fonts with distribution since not all languages uses the same typeface
/// </summary>
public class C4Localization : Localization
{
	/// <summary>
	/// Since C4Localization extends MonoBehaviour, we can't use new to create its object. This
	/// static instance is use to enforce that we only have one instance of this class
	/// </summary>
	private static C4Localization mInstance;
	
	// in case we don't have an instance of this class, one is created on a new _Localization object
	public static C4Localization instance
    {
        get
        {
            // The lookup order is the cached instance, then one already in the scene, and only
            // after that a new persistent _Localization object.
            if (mInstance == null)
            {

                mInstance = FindObjectOfType(typeof(C4Localization)) as C4Localization;

                if (mInstance == null)
                {
                    GameObject go = new GameObject("_Localization");
                    // The created object survives scene loads, so the singleton is not recreated
                    // each scene.
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<C4Localization>();
                }
            }
            return mInstance;
        }
    }

	/// <summary>
	/// A serializable array variable for language data, will allow us to modify it in the Inspector.
	/// </summary>
	public LocalData[] LangsData;
	
	/// <summary>
	/// Can be used to set language in Inspector (currentLangID)
	/// </summary>
	public int currentLangID = 0;
	
	/// <summary>
	/// Hold last applied language ID.
	/// </summary>
	private int lastLangID = 0;
	
	/// <summary>
	/// Main game UI font reference, who will be replaced by the actual font instance
	/// created from the one in resources folder
	/// </summary>
	public UIFont mainUIFont_ref = null;
	
	/// <summary>
	/// Arial game UI font reference, who will be replaced by 
	/// the actual font instance created from the one in resources folder
	/// </summary>
	public UIFont arialUIFont_ref = null;
	
	/// <summary>
	/// Instance of the main UI font load from Resources folder
	/// </summary>
	private UIFont mainUIFont_instance = null;
	
	/// <summary>
	/// Instance of the arial UI font load from Resources folder
	/// </summary>
	private UIFont arialUIFont_instance = null;
	
	void Start ()
	{
		// Keeps currentLangID in step with the active language. If no name matches, the inspector
		// value stays.
		for(int i=0 ; i<languages.Length ; i++)
		{
			if(languages[i].name == currentLanguage)
			{
				currentLangID = i;
				break;
			}
		}
	}
	
	void Update ()
	{
	}
	
	/// <summary>
	/// Use to get current language sprite name data.
	/// </summary>
	/// <returns>
	/// The current lang sprite name.
	/// </returns>
	public string GetCurrentLangSprite()
	{
		// LangsData must be indexed in the same order as languages, since currentLangID indexes
		// both.
		return LangsData[currentLangID].spriteName;
	}
	
	/// <summary>
	/// Use to get current language display name data
	/// </summary>
	/// <returns>
	/// The current lang name.
	/// </returns>
	public string GetCurrentLangName()
	{
		return LangsData[currentLangID].localName;
	}
	
	/// <summary>
	/// Update C4Localization with the current selected Language ID, and also loading Font 
	/// into UI object/replacement from Resource folder and update UI object with it.
	/// </summary>
	public void RefreshLanguage()
	{
		currentLanguage = languages[currentLangID].name;
		lastLangID = currentLangID;
	}

	/// <summary>
	/// Each language has its own font file, and maybe 2 fonts for 2 different seemless situation
	/// we are using this function to update the font and replaced the font used in current seen related
	/// to font issue during language update.
	/// </summary>
	public override string currentLanguage
	{
		get
		{
			return base.currentLanguage;
		}
		set
		{
			// Any change of language also swaps the fonts, so labels never show text in a typeface
			// that does not cover the new language.
			base.currentLanguage = value;
			ChangeFont();
		}
	}
	
	/// <summary>
	/// In the current language, there are 2 types of fonts that we need to rely on resource 
	/// to load and make sure the reference from the UI text is updated.  We load those fonts
	/// based on language, and make sure they are set to those updated fonts.
	/// </summary>
	public void ChangeFont()
	{
		// The font names themselves are localized keys, which gives each language its own font
		// asset.
		string mainUIFountName = Localization.Localize("MainUIFont");
		string arialUIFontName = Localization.Localize("ArialUIFont");
		
		mainUIFont_instance 	= (UIFont)Resources.Load("Fonts/"+mainUIFountName, typeof(UIFont));
		arialUIFont_instance 	= (UIFont)Resources.Load("Fonts/"+arialUIFontName, typeof(UIFont));

		// NGUI labels keep pointing at the reference fonts; setting replacement redirects them to
		// the loaded fonts. Both refs must be assigned.
		mainUIFont_ref.replacement 	= mainUIFont_instance;
		arialUIFont_ref.replacement	= arialUIFont_instance;
	}
	
	public static void LocalizeLabelwithPrefix(UILabel label, string key, string prefix, string suffix, params string[] list)
	{
		string localizeText = string.Format(Localization.Localize(key), list);
        label.text = prefix + localizeText + suffix;
        UpdateLabelSize(label, key);
	}
	
	public static void LocalizeLabel(UILabel label, string key, params string[] list)
	{
		string localizeText = string.Format(Localization.Localize(key), list);
        label.text = localizeText;
        UpdateLabelSize(label, key);
	}

	public static string LocalizeWithParams(string key, params string[] list)
	{
		return string.Format(Localization.Localize(key), list);
	}

    public static void UpdateLabelSize(UILabel label, string key)
    {
        // An optional "<key>.scale" entry sets a per-language label scale. When the key is
        // missing, the lookup returns the key itself, and the scale is left alone.
        string scalelocalize = key + ".scale";
        string scalestr = Localization.Localize(scalelocalize);

        if (scalestr != scalelocalize && scalestr != null && scalestr.Length > 0)
        {
            label.transform.localScale = C4Localization.StringToVector3(scalestr);
        }
    }

    /// <summary>
    /// Parses "x,y,z". Missing or unparsable parts stay 0, and entries after the third are ignored.
    /// For example, "1.2,abc" gives (1.2, 0, 0).
    /// </summary>
    private static Vector3 StringToVector3(string str)
    {
        int index = 0;
        Vector3 result = Vector3.zero;

        if (string.IsNullOrEmpty(str))
        {
            return result;
        }

        string[] scaleArr = str.Split(',');

        foreach (string scale in scaleArr)
        {
            float temp;
            if (float.TryParse(scale, out temp))
            {
                switch (index)
                {
                    case 0: result.x = temp; break;
                    case 1: result.y = temp; break;
                    case 2: result.z = temp; break;
                }
            }
            index++;
        }
        return result;
    }
}
