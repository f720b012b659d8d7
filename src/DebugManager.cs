/*
 * Holds debug switches and tuning overrides as public fields. They are reset to defaults and then
 * filled from a plain text file in the app's persistent data folder, one directive per line.
 * LoadDebugInfo calls SetDefaultValues, then feeds each line to ProcessDebugLine. Most directives
 * only store a flag, number or string, but the language and car-list directives push their values
 * into other singletons at once. Numeric fields use -1 as unset, which GetPositiveInt and
 * GetPositiveFloat turn into a caller's default, and GetPoolSize serves per-prefab pool overrides.
 * While countFPS is on, Update keeps a running frame rate in fps.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class DebugManager : TASingleton<DebugManager>
{
	/// <summary>
	/// Static, so it spans every instance: the first DebugManager to wake sets it and keeps its
	/// object, and any later one destroys its own object. Nothing here ever clears it.
	/// </summary>
	protected static bool created = false;
    //Debug Settings that can be changed ...
    public bool enableLevelProfileSelection;
    public bool disableCarColliders;
    public bool disableTileRendering;
    public bool enableTileMipMap;
    public bool disableBombEffects;
    public bool disableTextureBlender;
    public bool disableRapidFire;
    public bool disableAutoCollect;
    public bool disableShadows;
    public bool disableRoads;
    public bool disableRoadsRendering;
    public bool disableEnemies;
    public bool disableTutorialTips;
    public bool disableGUI;
    public bool deactivateObjects;
    public bool queueRoadGeneration;
    public bool disableMonstrosityEffect;
    public bool disableMonstrosityScale;
    public bool disableMonstrosityHitPooling;
    public bool enableNegativeHealth;
    public string stopattackmusic;
    public string forceSurprise;
    public int maxAtlasSize;
    public int maxEnrichmentPerTile;
    public TextureFormat tileFormat = TextureFormat.ARGB32;
    public int maxTilesProcessedPerFrame = 20;
    /// <summary>
    /// int.MaxValue here and in SetDefaultValues means no cap until a maxShotBurstCount,
    /// maxPoolSize, maxRoadPoints or maxCoins line sets one.
    /// </summary>
    public int maxShotBurstCount = int.MaxValue;
    public int maxPoolSize = int.MaxValue;
    public int maxRoadPoints = int.MaxValue;
    public int maxCoins = int.MaxValue;
    /// <summary>
    /// -1 marks these overrides as unset, so GetPositiveInt or GetPositiveFloat return the caller's
    /// default instead.
    /// </summary>
    public int waveLength = -1;
    public int startStage = -1;
    public float surpriseChance = -1;
    public float airStrikeChance = -1;
    public float fireAgility = -1;
    public float carSpeed = -1;
    public float carHealth = -1;
    public float carAcceleration = -1;
    public float carSlowOnHit = -1;
	public float fixedDeltaTime = -1;
	public int regionx;
	public int regiony;
	public bool countFPS;
    public bool stageFreeze;
	public bool enableNameFormatting;
	public bool enableWaveSwitch;
	public bool enableCameraMove;
	public bool enableWeatherChange;
	public bool enableFacebookLogout;
	public bool lateTileLoading;
    public float fps;
    /// <summary>
    /// Maps a prefab name to a pool size, filled by pool.NAME=SIZE lines. SetDefaultValues does not
    /// clear it, so entries survive a reload.
    /// </summary>
    public Dictionary<string, int> poolSizes = new Dictionary<string,int>();
    public int language = -1;
    public bool closeCamera;
    public bool nodeath;
    public bool cleartextprfwrite;
    public bool cleartextprfread;
    public bool showSettingsButton;
    
    /// <summary>
    /// Gifts built from trick and treat lines, appended in file order. SetDefaultValues does not
    /// clear this list either.
    /// </summary>
    public List<Gift> gifts = new List<Gift>();
    public LevelDebugProfile[] levelDebugProfiles;
       
    //For fps counter
    float updateInterval = 0.5f;
    /// <summary>
    /// A value below zero means the counter has no baseline yet; the first frame with counting on
    /// sets one.
    /// </summary>
    float lastInterval = -1;
   
    float frames = 0;
    
    public bool disableAds;

   
    
    /// <summary>
    /// Keeps only the first instance that wakes; every later instance destroys its whole
    /// GameObject, not just this component.
    /// </summary>
    void Awake() 
    {
        if (!created)
        {
            created = true;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    
    /// <summary>
    /// Counts frames between samples. Once more than updateInterval real seconds have passed, it
    /// sets fps to frames divided by elapsed time; for example, 30 frames in 0.52 s gives about
    /// 57.7. realtimeSinceStartup is used, so Time.timeScale does not skew the figure.
    /// </summary>
    void Update()
    {
        if (countFPS)
        {
    		// On the first counted frame only the baseline time is taken and no frame is added.
    		if (lastInterval < 0) 
    		{
    			lastInterval = Time.realtimeSinceStartup;
    			frames = 0;
    		}else
    		{	
    			frames++;
    			float now = Time.realtimeSinceStartup;
    			if (now > lastInterval + updateInterval) 
    			{
    				fps = frames / (now - lastInterval);
    				frames = 0;
    				lastInterval = now;
    			}
    		}
        }
    }
    
    /// <summary>
    /// Returns the text after the key plus one separator character, so ReadValue("maxCoins=500",
    /// "maxCoins") gives "500". The separator is not checked; whatever single character sits there
    /// is dropped.
    /// </summary>
    string ReadValue(string keyValueLine, string key)
    {
        return keyValueLine.Substring(key.Length + 1);
    }
    
    /// <summary>
    /// Applies one directive. Exact-match flags are tested first, then prefix matches, in the order
    /// written, and only the first match runs; unrecognised lines are ignored. A number or enum
    /// that fails to parse throws, which stops LoadDebugInfo from reading the lines after it.
    /// </summary>
    void ProcessDebugLine(string line)
    {
        if (line == "nocol"){
            disableCarColliders = true;
        }else if (line == "notilerender"){
            disableTileRendering = true;
        }else if (line == "enableMipmap"){
            enableTileMipMap = true;
        }else if (line == "noexplosion"){
           disableBombEffects = true;
        }else if (line == "noblender"){
            disableTextureBlender = true;
        }else if (line == "norapidfire"){
            disableRapidFire = true;
        }else if (line == "closecamera"){
            closeCamera = true;
        }else if (line == "noautocollect"){
            disableAutoCollect = true;
        }else if (line == "noshadows"){
            disableShadows = true;
        }else if (line == "noroads"){
            disableRoads = true;
        }else if (line == "noroadsrender"){
            disableRoadsRendering = true;  
        }else if (line == "noenemies"){
            disableEnemies = true;      
        }else if (line == "notips"){
            disableTutorialTips = true;
        }else if (line== "disableMonstrosityEffect")
        {
            disableMonstrosityEffect = true;
        }else if (line == "disableMonstrosityScale")
        {
            disableMonstrosityScale = true;
        }else if (line == "disableMonstrosityHitPooling")
        {
            disableMonstrosityHitPooling = true;
        }else if (line == "enableNegativeHealth")
        {
            enableNegativeHealth = true;
        }else if (line == "nogui"){
            disableGUI = true;
        }else if (line == "countfps"){
            countFPS = true;
        }else if (line == "stageFreeze"){
			stageFreeze = true;
		}else if (line == "nofps"){
            countFPS = false;
        }else if (line == "enableWaveSwitch"){
            enableWaveSwitch = true;
		}else if (line == "enableNameFormatting"){
            enableNameFormatting = true;
        }else if (line == "enableCameraMove"){
            enableCameraMove = true;
		}else if (line == "enableWeatherChange"){
            enableWeatherChange = true;
		}else if (line == "enableFacebookLogout"){
            enableFacebookLogout = true;
		}else if (line == "lateTileLoading"){
			lateTileLoading = true;
		}else if (line == "nodeath")
        {
            nodeath = true;
        }else if (line == "deactivateObjects")
        {
            deactivateObjects = true;
        }else if (line == "cleartextprfwrite")
        {
            cleartextprfwrite = true;
        }else if (line == "cleartextprfread")
        {
            cleartextprfread = true;
        }else if (line == "showSettingsButton")
        {
            showSettingsButton = true;
        }else if (line.StartsWith("pool."))
        {
            // For "pool.Bullet=40", the text after the prefix splits into "Bullet" and "40",
            // giving poolSizes["Bullet"] = 40. A repeated prefab keeps the last size given.
            string [] items = line.Substring("pool.".Length).Split('=');
            string prefab = items[0];
            int size = int.Parse(items[1]);
            poolSizes[prefab] = size;
        }else if (line.StartsWith("trick") || line.StartsWith("treat"))
        {
            // The format is type[.sender]=name: "treat.sender=box" gives a Treat from "sender"
            // named "box", while "trick=box" gives a Trick with a null sender. Any first token
            // other than exactly "trick" becomes a Treat.
            string [] tokens = line.Split('=');
            string giftName = tokens[1];
            string[] detailTokens = tokens[0].Split('.');
            string giftType = detailTokens[0];
            string from = detailTokens.Length > 1 ? detailTokens[1] : null;
            Gift gift;
            if (giftType == "trick"){
                gift = new Trick();
            }else
            {
                gift = new Treat();
            }
            gift.from = from;
            gift.giftName = giftName;
            gifts.Add(gift);
        }else if (line.StartsWith("maxPoolSize"))
        {
            maxPoolSize = int.Parse(ReadValue(line, "maxPoolSize"));
        }else if (line.StartsWith("startStage"))
        {
            startStage = int.Parse(ReadValue(line, "startStage"));
        }else if (line.StartsWith("lang"))
        {
            // Unlike most directives, this acts at once: the language ID goes straight into the
            // localization singleton, and its text is refreshed.
            language = int.Parse(ReadValue(line, "lang"));
            C4Localization.instance.currentLangID = language;
            C4Localization.instance.RefreshLanguage();
        }else if (line.StartsWith("maxTilesProcessedPerFrame"))
        {
            maxTilesProcessedPerFrame = int.Parse(ReadValue(line, "maxTilesProcessedPerFrame"));
        }else if (line.StartsWith("maxShotBurstCount"))
        {
            maxShotBurstCount = int.Parse(ReadValue(line, "maxShotBurstCount"));
        }else if (line.StartsWith("maxRoadPoints"))
        {
            maxRoadPoints = int.Parse(ReadValue(line, "maxRoadPoints"));
        }else if (line.StartsWith("maxenrichpertile"))
        {
            maxEnrichmentPerTile = int.Parse(ReadValue(line, "maxenrichpertile"));
        }else if (line.StartsWith("maxAtlasSize"))
        {
            maxAtlasSize = int.Parse(ReadValue(line, "maxAtlasSize"));
        }else if (line.StartsWith("maxCoins"))
        {
            maxCoins = int.Parse(ReadValue(line, "maxCoins"));
        }else if (line.StartsWith("waveLength"))
        {
            waveLength = int.Parse(ReadValue(line, "waveLength"));
        }else if (line.StartsWith("surpriseChance"))
        {
            surpriseChance = float.Parse(ReadValue(line, "surpriseChance"));
        }else if (line.StartsWith("airStrikeChance"))
        {
            airStrikeChance = float.Parse(ReadValue(line, "airStrikeChance"));
        }else if (line.StartsWith("fireAgility"))
        {
            fireAgility = float.Parse(ReadValue(line, "fireAgility"));
        }else if (line.StartsWith("carSpeed"))
        {
            carSpeed = float.Parse(ReadValue(line, "carSpeed"));
        }else if (line.StartsWith("carHealth"))
        {
            carHealth = float.Parse(ReadValue(line, "carHealth"));
        }else if (line.StartsWith("carAcceleration"))
        {
            carAcceleration = float.Parse(ReadValue(line, "carAcceleration"));
        }else if (line.StartsWith("carSlowOnHit"))
        {
            carSlowOnHit = float.Parse(ReadValue(line, "carSlowOnHit"));
        }else if (line.StartsWith("regionx"))
        {
            regionx = int.Parse(ReadValue(line, "regionx"));
        }else if (line.StartsWith("regiony"))
        {
            regiony = int.Parse(ReadValue(line, "regiony"));
        }else if (line.StartsWith("fixedDeltaTime"))
		{
			fixedDeltaTime = float.Parse(ReadValue(line, "fixedDeltaTime"));
		}else if (line.StartsWith("texformat"))
        {
            // The enum parse ignores case, so texformat=rgba32 matches RGBA32; a name that is not
            // in the enum throws.
            tileFormat =(TextureFormat) System.Enum.Parse(typeof(TextureFormat), ReadValue(line, "texformat"), true);
        }else if (line.StartsWith("stopattackmusic"))
        {
            stopattackmusic = ReadValue(line, "stopattackmusic");
        }else if (line.StartsWith("disableads"))
        {
            // Matched by prefix, so anything after "disableads" is ignored and the flag is simply
            // set.
            disableAds = true;
        }else if (line.StartsWith("forceSurprise"))
        {
            forceSurprise = ReadValue(line, "forceSurprise");
        }else if (line.StartsWith("cars="))
        {
            // Replaces the spawner's whole car list with the named prefabs, in file order. For
            // example, "cars=A,GeneralCarB" looks up GeneralCarA and GeneralCarB, because names
            // lacking the GeneralCar prefix get it added.
            string [] allcars = line.Substring("cars=".Length).Split(',');
            string cloneCar;
            int k = 0;
            Moveable[] carPrefabs = new Moveable[allcars.Length];
            foreach (string basecarToken in allcars)
            {
                cloneCar = basecarToken.StartsWith("GeneralCar") ? basecarToken : "GeneralCar" + basecarToken;
                Moveable prefab = TASingleton<GeneralCarSpawner>.Instance.FindPrefabByName(cloneCar);
                carPrefabs[k] = prefab;
                ++k;
            }
            TASingleton<GeneralCarSpawner>.Instance.allCarPrefabs = carPrefabs;
        }
    }
    
    
    /// <summary>
    /// Puts the settings it lists back to their defaults so a load reflects only the current file.
    /// poolSizes, gifts, maxPoolSize and enableLevelProfileSelection are left as they are.
    /// </summary>
    void SetDefaultValues()
    {
        // In debug builds the player controller is also asked to set its debug baseline on every
        // reset.
        if (Debug.isDebugBuild)
        {
            TASingleton<PlayerController>.Instance.SetDebugBaseline();
        }
        enableTileMipMap = false;
        disableTileRendering = false;
        disableCarColliders = false;        
        disableBombEffects = false;
        disableTextureBlender = false;
        disableRapidFire = false;
        disableAutoCollect = false;
        disableShadows = false;
        disableRoads = false;
        disableRoadsRendering = false;  
        disableEnemies = false;
        disableTutorialTips = false;
        disableMonstrosityEffect = false;
        disableMonstrosityScale = false;
        disableMonstrosityHitPooling = false;
        enableNegativeHealth = false;
        disableGUI = false;
        countFPS = false;

        enableWaveSwitch = false;
        enableNameFormatting = false;
        enableCameraMove = false;

        stageFreeze = false;
        enableWeatherChange = false;
        enableFacebookLogout = false;
		lateTileLoading = false;
            
        language = -1; //default value ...
        
        // -1 here, unlike the zero these fields start with, makes maxEnrichmentPerTile, regionx,
        // regiony and maxAtlasSize read as unset through GetPositiveInt.
        maxEnrichmentPerTile = -1;
        stopattackmusic = null;      
        forceSurprise = null;
        maxRoadPoints = int.MaxValue; //unlimited by default
        maxTilesProcessedPerFrame = 20; //set to same value above
        maxShotBurstCount = int.MaxValue;  //unlimited by default
        regionx = -1;
        regiony = -1;
        maxAtlasSize = -1;
        maxCoins = int.MaxValue;
        waveLength = -1;
        surpriseChance = -1;
        airStrikeChance = -1;
        fireAgility = -1;
        carSpeed = -1;
        carHealth = -1;
        carAcceleration = -1;
        carSlowOnHit = -1;
		fixedDeltaTime = -1;
        startStage = -1;
        tileFormat = TextureFormat.ARGB32;
        closeCamera = false;
        nodeath = false;
        deactivateObjects = false;
        cleartextprfwrite = false;
        cleartextprfread = false;
        showSettingsButton = false;
        disableAds = false;
        
    }
    
    /// <summary>
    /// Resets to defaults, then applies the file line by line if it exists; with no file, only the
    /// defaults apply. It can be called again, and each call starts from defaults except for the
    /// fields SetDefaultValues skips.
    /// </summary>
    public void LoadDebugInfo()
    {
        SetDefaultValues();
        string debugFilePath = Application.persistentDataPath + "/debug";
        if (File.Exists(debugFilePath))
        {
            using (StreamReader dbgFileReader = new StreamReader(debugFilePath))
            {
                string line;
                while ((line = dbgFileReader.ReadLine()) != null)
                {
                    ProcessDebugLine(line);
                }
            }
        }        
    }
    
    /// <summary>
    /// Returns the size from a pool. line for this prefab, or defaultValue when the file gave none.
    /// </summary>
    public int GetPoolSize(string prefab, int defaultValue)
    {
        int size;
        if (!poolSizes.TryGetValue(prefab, out size))
        {
            size = defaultValue;
        }
        return size;
    }
    
    public bool IsPoolSizeOverriden(string prefab)
    {
        return poolSizes.ContainsKey(prefab);
    }
    
    /// <summary>
    /// Treats only negative values as unset: GetPositiveInt(-1, 30) gives 30, while a debug value
    /// of 0 is kept and returned.
    /// </summary>
    public static int GetPositiveInt(int debugValue, int defaultValue)
    {
        return debugValue >= 0 ? debugValue : defaultValue;
    }
    
    public static float GetPositiveFloat(float debugValue, float defaultValue)
    {
        return debugValue >= 0 ? debugValue : defaultValue;
    }
    
    /// <summary>
    /// Writes a test state for one stage into the game systems and then saves it. The round and
    /// next task come from the stage, and the score is the XP for the profile's rank. Each listed
    /// inventory item gets its usage and is locked when its own rank is above the profile rank;
    /// upgrade items then have their price refreshed after usage is set. Both saves run last, so
    /// they store the full profile.
    /// </summary>
    public void ApplyLevelDebugProfile(LevelDebugProfile profile)
    {
        TASingleton<LevelManager>.Instance.SetCurrentRound(TASingleton<LevelManager>.Instance.GetRoundForStage(profile.stage));
        TASingleton<TaskManager>.Instance.SetNextTask(TASingleton<LevelManager>.Instance.GetLevelForStage(profile.stage));
        TASingleton<RankManager>.Instance.SetId(profile.rank);
        TASingleton<GameSettings>.Instance.CarModel = profile.carModel;
        TASingleton<GameSettings>.Instance.CarMaterial = profile.carMaterial;
        TASingleton<BalanceManager>.Instance.SetScore(TASingleton<RankManager>.Instance.GetXPForRank(profile.rank));
        TASingleton<BalanceManager>.Instance.SetCoins(profile.coins);
        int weaponDamageLevel =  TASingleton<UpgradeManager>.Instance.GetWeaponsDamageLevel();
        foreach (InventoryItemDebugProfile itemProfile in profile.inventoryItems)
        {
            InventoryItem item = TASingleton<InventoryManager>.Instance.FindItemByName(itemProfile.itemName);
            item.SetUsage(itemProfile.usage);
            item.SetLocked(item.GetRank() > profile.rank);
            if (item.GetInventoryItemType() == InventoryItemType.Upgrade)
            {
                TASingleton<UpgradeManager>.Instance.UpdatePrice(item);
            }
        }
        TASingleton<PlayerController>.Instance.SaveMyProfile();
        TASingleton<GameSettings>.Instance.Save();
    }
    
    /// <summary>
    /// Needs both a debug build and the enableLevelProfileSelection field, which no debug file line
    /// sets; in other builds it is off whatever the field holds.
    /// </summary>
    public bool IsLevelProfileSelectionEnabled()
    {
        return Debug.isDebugBuild && enableLevelProfileSelection;
    }
}
