using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

// This is the only place that should ever access the profile file.

/// <summary>
/// Player controller.
/// </summary>
public class PlayerController : TASingleton<PlayerController> {

	// What we write to the PlayerProfile file (PRF) technically. This class handles
	// opening the file and the mechanics of writing to it, but doesn't understand the
	// semantics of the stuff we write to disk. That responsibility is passed first to
	// PlayerController, which parses the key/value lines out of the file and organizes
	// them by package, then to whichever package class wants to deal with said data.

    public const int PRF_VERSION = 2;

    public delegate void OnPlProfLoadCompleteHandler();
    
    public static event OnPlProfLoadCompleteHandler On_PlProfLoadComplete;

    public bool       profileFileLocated  = false;
    protected bool  profileLoaded       = false;

    public int lastCreateTaskId = 0;

    private string PRF_VERSION_KEY = "prf_version";
    private string FIRST_LAUNCH_TIME_PREFIX = "first_launch_time=";
    private string LAUNCH_COUNT_PREFIX = "launch_count=";

    private DateTime firstLaunchTime = Utility.NULL_DATETIME;
    private int launchCount = 0;

    protected static bool created = false;

    public string profileFileLocation = string.Empty;

    public int loadedContianers = 0;
    private string currentContainer = string.Empty;

    public string debugMM = string.Empty;

    // buffer for reading the PRF file - yes, 50K characters should be enough!
    private char[] prfBuffer = new char[50000];
    private byte[] encryptionBuffer = new byte[50000];
    private byte[] base64Buffer = new byte[50000];

    void Awake() { 
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;

            profileLoaded = false;
            profileFileLocated = false;
            
            lastCreateTaskId = 0;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start () 
    { 
        TASingleton<GameDirector>.Instance.register("PlayerManager");
    }
    
    // Update is called once per frame
    void Update () 
    {
        
    }

    public void SetProfileReady()
    {
        // Listeners run before profileLoaded is set, so IsProfileExits still returns false inside
        // their handlers. The store is only marked ready after the profile flag is set.
        PlayerController.On_PlProfLoadComplete();

        profileLoaded = true;

        TASingleton<StoreManager>.Instance.SetStoreReady();
    }
    
    public bool IsProfileExits()
    {
        return profileLoaded;
    }


    public void SaveMyProfile()
    { 
        // Nothing is saved before a load has finished. Without this guard, an empty in-memory
        // state could be written over the player's file.
        if (!profileLoaded) return;

        // The save path is rebuilt on every save from the profile directory and the configured
        // file name, so it follows any change to ProfileLocalFileName.
        string dirPath = GetProfileDir() + '/' + TASingleton<GameSettings>.Instance.ProfileLocalFileName;
        profileFileLocation = dirPath;
        // The file must exist before FlushToProfileFile runs, because that method renames the
        // existing file before swapping in the new one.
        CreateFileIfNeeded(GetProfileDir(), TASingleton<GameSettings>.Instance.ProfileLocalFileName);
        FlushToProfileFile(dirPath);
    }

    /// <summary>
    /// Looks first for a decoration image named after the car, then for the shared
    /// CarDecoration.png, and otherwise uses the built-in default texture. It returns true on every
    /// path.
    /// </summary>
    public bool LoadCarDecoration(Material material, string name)
    {
        // First we will check if the image uploaded...
        string path = GetProfileDir() + '/' + name + ".png";
        if (!File.Exists(path))
        {
            path = GetProfileDir() + '/' + "CarDecoration.png";
        }
        if (File.Exists(path))
        {
            // The texture is created at 512x512, and LoadImage then resizes it to the
            // loaded image.
            material.mainTexture = new Texture2D(512, 512, TextureFormat.ARGB32, true);
            (material.mainTexture as Texture2D).LoadImage(File.ReadAllBytes(path));
            return true;
        }
        else
        {
            material.mainTexture = Resources.Load("Decorations/default") as Texture;
            return true;
        }
    }

    /// <summary>
    /// In cleartext debug mode the file is read as plain text with no decryption, so it must have
    /// been written with cleartextprfwrite as well.
    /// </summary>
    TextReader CreateProfileReader(string path)
    {
        if (TASingleton<DebugManager>.Instance.cleartextprfread)
        {
            return new StreamReader(path);
        }

        // Any failure to read or decrypt the file replaces it with the baseline template. The
        // player then starts again from the default profile.
        try
        {
            // strings are handled as utf16 in .net which achieves about 2b per char.
            // utf16 has special chars for unusual characters (i.e. Hebrew will consume 4 bytes)
            // since we only expect to find ascii chars - we will read a string from the file 
            // and decrypt it from base64 encoded ascii usinng only 1 byte per char - since the base64 
            // chars are all ascii
            string encryptedDataAsString = File.ReadAllText(path);
            string decryptedProfileDataAsString = Utility.DecryptData(encryptedDataAsString);
            return new StringReader(decryptedProfileDataAsString);
        }
        catch (Exception)
        {
            // The main idea is that we got an old unencrypted profile. 
            // We load the PRF template (that is not encrypted) and set it as the current profile.
            // As a result, the player gets the initial default profile
            // This is the first time that the user notices we deleted his profile.
            Analytics.UnreadablePRF();
            TASingleton<GUIObjects>.Instance.messageDialog.ShowMessage("general_error_loading_title", 
                                                                        "general_error_loading_msg",
                                                                        "failed_icon");

            // This overwrites the unreadable file in place with the encrypted template, so the
            // second read below goes through the normal decryption path.
            this.LoadBaselineTemplate(path);

            // At this stage we have an encrypted profile ready for use.
            string encryptedDataAsString = File.ReadAllText(path);
            string decryptedProfileDataAsString = Utility.DecryptData(encryptedDataAsString);
            return new StringReader(decryptedProfileDataAsString);
        }
    }

    /// <summary>
    /// Merges template changes into an already existing profile. Only the Powerups container is
    /// read. Items missing from the inventory are added, and existing ones get fresh names, text,
    /// details and rank, but keep their lock and usage state.
    /// </summary>
    private void LoadDeltasFromProfileTemplate()
    {
        TextAsset prfTextAsset = (TextAsset)Resources.Load("PRF");
        if (prfTextAsset != null)
        {
            using (var sr = new StringReader(prfTextAsset.text))
            {
                string loadLine = null;
                bool powerups = false;
                while ((loadLine = sr.ReadLine()) != null)
                {
                    // Every line must have at least one character, because the first character
                    // selects how the line is handled: '#' starts a container and ':' starts an
                    // item.
                    if (loadLine[0] == '#') 
                    {
                        string container = loadLine.Split('#')[1];
                        if (container == "Powerups")
                        {
                            powerups = true;
                        }
                        else if (powerups)
                        {
                            // The loop stops at the first container header after Powerups, so
                            // later sections of the template are never scanned.
                            break;
                        }
                    }
                    else if (powerups && loadLine[0] == ':') 
                    {
                        // The item body sits between the first ':' and the last ':'. For
                        // ":id=5;price=3:" the last colon is at 13, so Substring(1, 12) gives
                        // "id=5;price=3". A line with only the leading colon takes everything
                        // after it.
                        int idEndPosition = loadLine.LastIndexOf(":");
                        // This call passes false, so the parsed item is only compared with the
                        // inventory and is not added a second time here.
                        InventoryItem newItemFromPRF = HandleInventory(idEndPosition > 1 ? loadLine.Substring(1, idEndPosition - 1) : loadLine.Substring(1), false);
                        if (newItemFromPRF != null)
                        {
                            InventoryItem itemInInventory = TASingleton<InventoryManager>.Instance.FindItemByID(newItemFromPRF.GetId());
                            if (itemInInventory == null)
                            {
                                TASingleton<InventoryManager>.Instance.AddPowerup(newItemFromPRF);
                            }
                            else
                            {
                                itemInInventory.SetDisplayName(newItemFromPRF.GetDisplayName());
                                itemInInventory.SetDescription(newItemFromPRF.GetDescription());
                                itemInInventory.SetDetails(newItemFromPRF.GetDetails());
                                itemInInventory.SetRank(newItemFromPRF.GetRank());
                                // The price is refreshed only for weapons. Other item types keep
                                // the price already in the inventory.
                                if (newItemFromPRF.GetInventoryItemType() == InventoryItemType.Weapon)
                                {
                                    itemInInventory.SetPrice(newItemFromPRF.GetPrice());
                                }
                            }
                        }        
                    }       
                }
            }
        }
    }

    /// <summary>
    /// Reads the profile into the managers. Containers and item lines go through
    /// ProcessPlayerProfile, and the version and launch lines are handled here. The steps are: seed
    /// a new file from the template, parse it, merge template deltas, then upgrade older versions.
    /// </summary>
    public void LoadMyProfile()
    {
        debugMM += " # LoadMyProfile #";

        // This is reset so that task elements are never attached to a task left over from an
        // earlier load.
        this.lastCreateTaskId = 0;

        String dirPath = GetProfileDir() + '/' + TASingleton<GameSettings>.Instance.ProfileLocalFileName;
        // CreateFileIfNeeded returns false when it had to create the directory or the file. A true
        // value in createdPRF therefore means the profile is brand new and must be seeded from the
        // template.
        bool createdPRF = (CreateFileIfNeeded(GetProfileDir(), TASingleton<GameSettings>.Instance.ProfileLocalFileName) == false);
        if (createdPRF)
        {
            LoadBaselineTemplate(dirPath);
        }

        profileFileLocation = dirPath;

        // A file without a prf_version line is treated as version 1, so it goes through the
        // version upgrade.
        int loadedPrfVersion = 1;

        if (profileFileLocated)
        {
            // The managers are cleared before parsing because the handlers add entries. Reloading
            // without clearing would duplicate items, tasks and messages.
            TASingleton<InventoryManager>.Instance.ClearInventory();
            TASingleton<TaskManager>.Instance.ClearTaskList();
            TASingleton<MessageManager>.Instance.ClearUserMessages();

            string loadLine;
            string PRF_VERSION_PREFIX = PRF_VERSION_KEY + "=";
            try
            {
                using (TextReader fs = CreateProfileReader(dirPath))
                    {
                    while ((loadLine = fs.ReadLine()) != null)
                    { 
                        // Each '#Name#' header switches the container that the following ':' lines
                        // belong to, and counts toward the completion check below.
                        if (loadLine[0] == '#') 
                        {
                            this.currentContainer = loadLine.Split('#')[1];
                            this.loadedContianers++;
                        }
                        else if (loadLine[0] == ':') 
                        {                           
						    // We see the ':' only in powerups. Example:
                            // :id:n;locked=t;isNew=f;usage=f;
                            // We take what is between the first ':' and the second ':'
                            int idEndPosition = loadLine.LastIndexOf(":");
                            ProcessPlayerProfile(idEndPosition > 1 ? loadLine.Substring(1, idEndPosition - 1) : loadLine.Substring(1));
                        }
                        else if (loadLine.StartsWith(PRF_VERSION_PREFIX))
                        {
                            // A malformed number here throws. That ends the whole read, and the
                            // remaining lines are left unparsed.
                            loadedPrfVersion = int.Parse(loadLine.Substring(PRF_VERSION_PREFIX.Length));
                        }
                        else if (loadLine.StartsWith(FIRST_LAUNCH_TIME_PREFIX))
                        {
                            // This uses the same fixed format as WriteProfileToStream, for example
                            // 2014-03-05T01:29:16, so the value survives a round trip.
                            firstLaunchTime = DateTime.ParseExact(loadLine.Substring(FIRST_LAUNCH_TIME_PREFIX.Length), "yyyy'-'MM'-'dd'T'HH':'mm':'ss", null); 
                        }
                        else if (loadLine.StartsWith(LAUNCH_COUNT_PREFIX))
                        {
                            launchCount = int.Parse(loadLine.Substring(LAUNCH_COUNT_PREFIX.Length));
                        }
                    }
                }
            }
            catch (Exception except)
            {
                this.debugMM += except.StackTrace;
                Debug.LogException(except);
            }
        }
        // The profile only counts as loaded after at least 7 container headers have been seen.
        // Otherwise SetProfileReady is not called and saves stay blocked.
        if (this.loadedContianers >= 7) 
        {

            this.debugMM += " # Loading profile has been done # ";

            // Handle post-loading business...
            if (Utility.NULL_DATETIME.Equals(firstLaunchTime))
            {
                firstLaunchTime = Utility.GetAppStartupTime();
            }
            // The count goes up once for each successful load and is written at the next save.
            launchCount++;
            // Load deltas from PRF.....
            if (!createdPRF)
            {
                LoadDeltasFromProfileTemplate();
            }
            // The upgrade runs after the deltas, so it sees the current template items when it
            // unlocks items and updates prices.
            if ((profileFileLocated) && (loadedPrfVersion < PRF_VERSION))
            {
                HandleOldProfileVersion(loadedPrfVersion, dirPath);
            }

            SetProfileReady();
        }
    }

    /**
    * Handle prf file when loaded from a file that is older than the current profile version.
    */
    private void HandleOldProfileVersion(int loadedPrfVersion, string prfPath)
    {
        // Only version 1 profiles are upgraded. Each newer version needs its own branch here.
        if (loadedPrfVersion < 2)
        {
            // Save the old version for backup.
            string backupFileName = prfPath + ".V" + loadedPrfVersion;
            // An existing backup of this version is left as it is and is never overwritten.
            if (!System.IO.File.Exists(backupFileName))
            {
                System.IO.File.Move(prfPath, backupFileName);
            }

            // Give 2 Gems bonus. Create new message
            TASingleton<MessageManager>.Instance.AddNewGemBonusMessage(2, "initial_gems", "messages_free_gems", new string[]{"2"});

            // and a message that tells the player he should update the game
            TASingleton<MessageManager>.Instance.AddNewSimpleMessage("messages_upgrade_software");

            // Calculate what rank the player should be according to his XP.
            int newRank = TASingleton<RankManager>.Instance.CalcRankForXP(TASingleton<BalanceManager>.Instance.GetScore());
            TASingleton<RankManager>.Instance.SetId(newRank);

            // Find locked items and upgrades and make the correct calculations.
            ArrayList items = TASingleton<InventoryManager>.Instance.getInventoryItems();
            int weaponDamageLevel = TASingleton<UpgradeManager>.Instance.GetWeaponsDamageLevel();
            foreach (InventoryItem item in TASingleton<InventoryManager>.Instance.getInventoryItems())
            {
                if (item.IsLocked() &&
                    newRank >= item.GetRank())
                {
                    item.SetLocked(false);
                }

                if (item.GetInventoryItemType() == InventoryItemType.Upgrade)
                {
                    TASingleton<UpgradeManager>.Instance.UpdatePrice(item);
                }
            }

            // Set tutorials as seen.
            TASingleton<GameSettings>.Instance.TutorialMessagesShowed = 
                            "CarTutorial;AmbushTutorial;AmbushRotationTutorial;FireTutorial;"+
                            "ThrownTutorial;DangerCarTutorial-Bus;DangerCarTutorial-Limo;"+
                            "DangerCarTutorial-DefenderShooter;DangerCarTutorial-Zebra;EnemyExplosivesTutorial-BarrelStack01;"+
                            "BombTutorial;LandmineTutorial;CrateTutorial;AirstrikeTutorial;InfernoTutorial;"+
                            "PickupTutorial-Surprise;PickupTutorial-Health;PickupTutorial-BadSurprise;";

            TASingleton<GameSettings>.Instance.Save();

            // The upgraded state is saved right away so it is written with the current
            // PRF_VERSION.
            CreateFileIfNeeded(GetProfileDir(), TASingleton<GameSettings>.Instance.ProfileLocalFileName);
            FlushToProfileFile(prfPath);
        }
    }


    private static string GetProfileDir()
    {
        return Application.persistentDataPath + "/profile";
    }

    private static string GetDebugDir()
    {
        return Application.persistentDataPath;
    }

    /// <summary>
    /// Creates the directory and an empty file when they are missing. Errors are only appended to
    /// debugMM.
    /// </summary>
    void CreateMissingFile (String path, String fname)
    {
        try
        {

            //  Determine whether the directory exists.
            if (!Directory.Exists(path)) 
            {
                Directory.CreateDirectory(path);
            }

            string readFilePath = path + '/' + fname;
            
            if (!File.Exists(readFilePath)) 
            {
                FileStream fileStream = File.Create(readFilePath);
                fileStream.Close();
            }
        }
        catch (Exception ex)
        {
            this.debugMM += ex.StackTrace;
        }
    }

    /// <summary>
    /// Returns false when the directory or the file is missing, or when checking them throws.
    /// </summary>
    Boolean FileExists(string path, string fname)
    {
        try
        {
            //  Determine whether the file exists.
            if (!Directory.Exists(path))
            {
                return false;
            }

            string readFilePath = path + '/' + fname;
            if (!File.Exists(readFilePath))
            {
                return false;
            }
        }
        catch (Exception ex)
        {
            this.debugMM += ex.StackTrace;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true only when both the directory and the file were already there. It sets
    /// profileFileLocated when no exception occurs, even if something was created.
    /// </summary>
    bool CreateFileIfNeeded(String path, String fname)
    {
        bool retVal = true;
        try
        {
            //  Determine whether the directory exists.
            if (!Directory.Exists(path)) 
            {
                Directory.CreateDirectory(path);
                retVal = false;
            }

            string writeFilePath = path + '/' + fname;

            if (!File.Exists(writeFilePath))
            {
                FileStream fileStream = File.Create(writeFilePath);
                fileStream.Close();
                retVal = false;
            }
            profileFileLocated = true;
        } 
        catch (Exception ex)
        { 
            this.debugMM += ex.StackTrace;
        }
        return retVal;
    }

    /// <summary>
    /// Overwrites an existing file with the Resources "PRF" template, encrypted unless cleartext
    /// writing is on. A missing file or a missing template leaves the disk untouched.
    /// </summary>
    protected void LoadBaselineTemplate(string filename)
    {
        TextAsset prfTextAsset = (TextAsset)Resources.Load("PRF");

        if (prfTextAsset == null) return;

        if (File.Exists(filename))
        {
            if (TASingleton<DebugManager>.Instance.cleartextprfwrite)
            {
                using (StreamWriter sw = new StreamWriter(filename))
                {
                    sw.Write(prfTextAsset.text);
                }
            } 
            else
            {
                // here we encrypt base64 encoded text profile...
                File.WriteAllText(filename, Utility.EncryptData(prfTextAsset.text));
            }
        }
    }

    // Should be there a baseline for the debug manager?
    public void SetDebugBaseline()
    {
        // The debug file is seeded from the "debug" resource only when it does not exist yet, so
        // local edits are kept.
        if (!FileExists(GetDebugDir(), TASingleton<GameSettings>.Instance.DebugLocalFileName))
        {
            CreateMissingFile(GetDebugDir(), TASingleton<GameSettings>.Instance.DebugLocalFileName);
            string dirPath = GetDebugDir() + '/' + TASingleton<GameSettings>.Instance.DebugLocalFileName;
            TextAsset debugTextAsset = (TextAsset)Resources.Load("debug");
            if (debugTextAsset == null) return;

            if (File.Exists(dirPath))
            {
                using (StreamWriter sw = new StreamWriter(dirPath))
                {
                    sw.Write(debugTextAsset.text);
                }
            }
        }
    }

    public DateTime AppFirstLaunchTime
    {
        get { return firstLaunchTime; }        
    }

    public int AppLaunchCount
    {
        get { return launchCount; }
    }

    /// <summary>
    /// Write the profile as is to the text writer. Good for both file and string.
    /// </summary>
    /// <param name="sw">Text writer to write the profile to</param>
    private void WriteProfileToStream(TextWriter sw)
    {
        // The header lines come first, and the manager calls below set the container order in the
        // file. The loader handles containers in any order, but task elements must follow their
        // task.
        sw.WriteLine(PRF_VERSION_KEY + '=' + PRF_VERSION);
        sw.WriteLine(FIRST_LAUNCH_TIME_PREFIX + firstLaunchTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss"));
        sw.WriteLine(LAUNCH_COUNT_PREFIX + launchCount);
        
        // This is what calls the packages.
        TASingleton<ProfileManager>.Instance.FlushToFileAsString(sw);
        TASingleton<BalanceManager>.Instance.FlushToFileAsString(sw);
        TASingleton<RankManager>.Instance.FlushToFileAsString(sw);
        TASingleton<InventoryManager>.Instance.FlushToFileAsString(sw);
        TASingleton<CarModelManager>.Instance.FlushToFileAsString(sw);
        TASingleton<TaskManager>.Instance.FlushToFileAsString(sw);
        TASingleton<MessageManager>.Instance.FlushToFileAsString(sw);
        TASingleton<GiftManager>.Instance.FlushToFileAsString(sw);
        TASingleton<StoreManager>.Instance.FlushToFileAsString(sw);
    }
    
    /// <summary>
    /// Gets a string representing the profile (as the profile file would contain it).
    /// </summary>
    /// <returns>String representation of the profile</returns>
    private string GetProfileAsString()
    {
        using (StringWriter sw = new StringWriter())
        {
            WriteProfileToStream(sw);
            return sw.GetStringBuilder().ToString();
        }
    }

    /// <summary>
    /// Gets a string representing the profile (as the profile file would contain it) in a string builder.
    /// This function is useful if we need to calculate the md5 hash of the string, which can be done with
    /// the encryption code. Doing that on a string builder can prevent the need to create a very large string
    /// that is just to be garbage collected soon.
    /// </summary>
    /// <returns>String builder representation of the profile</returns>
    private StringBuilder GetProfileAsStringBuilder()
    {
        using (StringWriter sw = new StringWriter())
        {
            WriteProfileToStream(sw);
            return sw.GetStringBuilder();
        }
    }

    /// <summary>
    /// The profile is written to a .tmp file and swapped in afterwards. If writing fails, the
    /// current file is not touched.
    /// </summary>
    protected void FlushToProfileFile(string filename) 
    {
        try
        {
            string writefile = filename + ".tmp";
            if (TASingleton<DebugManager>.Instance.cleartextprfwrite)
            {
                using (StreamWriter sw = new StreamWriter(writefile))
                {
                    WriteProfileToStream(sw);
                }
            } else {
                // an optimization that may help avoid three LOH allocations of 
                // very large blocks of memory - let's do the encryption on a string
                // builder and directly out of that string builder and write all 
                // at once - this can save 2 allocations and 1 copy of a large 
                // block of memory at the cost of porting the encryption code to 
                // write from either a string builder or an intermediate string buffer.
                // If this turns out to be a bottleneck - this is how we would do it.
                StringBuilder sb = this.GetProfileAsStringBuilder();
                File.WriteAllText(writefile, Utility.EncryptData(this.GetProfileAsString()));
            }

            // rename old file, rename new file, delete old file
            File.Delete(filename + ".tmp4Del");
            File.Move(filename, filename + ".tmp4Del");
            File.Move(writefile, filename);
            File.Delete(filename + ".tmp4Del");

        } catch (Exception ex) {            
            // Save failures are appended to debugMM and logged, and are not reported to the caller.
            this.debugMM += ex.StackTrace;
            Debug.LogException(ex);
        }
    }
    
    /// <summary>
    /// The line is routed by the most recent container header. Lines under unknown containers are
    /// ignored.
    /// </summary>
    protected void ProcessPlayerProfile(String loadLine) 
    {
        switch(this.currentContainer)
        {
            case "Profile":
                // Key/value lines are split on '='. Only attr[1] is used, so a value cannot
                // contain '='.
                string[] attr = loadLine.Split('=');
                this.HandleProfile(attr);
                break;
            case "General":
                attr = loadLine.Split('=');
                this.HandleGeneral(attr);
                break;
            case "Balance":
                attr = loadLine.Split('=');
                this.HandleBalance(attr);         
                break;
            case "Powerups":
                this.HandleInventory(loadLine, true);
                break;
            case "Tasks":
                this.HandleTasks(loadLine);
                break;
            case "Rank":
                attr = loadLine.Split('=');
                this.HandleRank(attr);
                break;
            case "Cars":
                this.HandleCars(loadLine);
                break;
            case "Messages":
                this.HandleMessages(loadLine);
                break;
            case "Gifts":
                this.HandleGifts(loadLine);
                break;
            case "Store":
                this.HandleStore(loadLine);
                break;
            default:
                // Do nothing for other lines.
                break;
        }
    }

    //Handle Processing of Profile Lines
    protected void HandleProfile (String[] attr)
    {
        if (attr[0] =="emailAddress")
        {
            TASingleton<ProfileManager>.Instance.setEmailAddress(attr[1]);
        }
        
        if (attr[0]=="displayName")
        {
            string playerName=attr[1];
            TASingleton<ProfileManager>.Instance.setDisplayName(playerName);
        }
    }
    
    //Handle Processing of Balance Lines
    protected void HandleBalance (String[] attr)
    {    
        if (attr[0] =="coins")
        {
            TASingleton<BalanceManager>.Instance.SetCoins(Convert.ToInt32(attr[1]));
        }           
        
        if (attr[0] =="gems")
        {
            TASingleton<BalanceManager>.Instance.SetGems(Convert.ToInt32(attr[1]));
        }
        
        if (attr[0] =="score")
        {
            TASingleton<BalanceManager>.Instance.SetScore(Convert.ToInt32(attr[1]));
        }
        
        if (attr[0] =="distance")
        {
            TASingleton<BalanceManager>.Instance.SetDistance(Convert.ToInt32(attr[1]));
        }
        
        if (attr[0] =="enemies_killed")
        {
            TASingleton<BalanceManager>.Instance.SetEnemiesKilled(Convert.ToInt32(attr[1]));
        }
        
        if (attr[0] == "purchased_coins")
        {
            TASingleton<BalanceManager>.Instance.SetPurchasedCoins(Convert.ToInt32(attr[1]));
        }

        if (attr[0] == "purchased_gems")
        {
            TASingleton<BalanceManager>.Instance.SetPurchasedGems(Convert.ToInt32(attr[1]));
        }

        if (attr[0] == "real_money_spent")
        {
            TASingleton<BalanceManager>.Instance.SetRealMoneySpent(float.Parse(attr[1]));
        }
    }
    
    //Handle Processing of General Lines
    private void HandleGeneral (String[] attr) 
    {
    }
    
    //Handle Processing of Inventory Lines
    protected InventoryItem HandleInventory(String loadLine, bool addItemToInventory) 
    {
        // These defaults apply to any attribute the line leaves out. Unknown keys are ignored.
        int id = 0;
        string name = null;
        bool available = false;
        bool isNew = false;
        int rank = 0;
        int price = 0;
        InventoryItemCurrency currency = InventoryItemCurrency.Coins;
        InventoryItemType invType = InventoryItemType.Weapon;
        bool locked = false;
        string buttonImage = null;
        float usage = 0;
        int runTimeLimit = 0;
        string description = null;
        string details = null;

        string[] lineItems = loadLine.Split(';');
        
        foreach (String lineItem in lineItems)
        {
            string[] attr = lineItem.Split('=');
            switch(attr[0]) {
            case "id":
                id = Convert.ToInt32 (attr[1]);
                break;

            case "locked":
                locked = Convert.ToBoolean (attr[1]);
                break;

            case "available":
                available = Convert.ToBoolean (attr[1]);
                break;

            case "usage":
                usage = (float)Convert.ToDouble (attr[1]);
                break;

            case "description": 
                description = attr[1];
                break;

            case "details": 
                details = attr[1];
                break;

            case "name":
                name = attr[1];
                break;

            case "price":
                price = Convert.ToInt32 (attr[1]);
                break;

            case "isNew":
                isNew = Convert.ToBoolean (attr[1]);
                break;

            case "rank":
                rank = Convert.ToInt32 (attr[1]);
                break;

            case "buttonImage":
                buttonImage = attr[1];
                break;

            case "runTimeLimit":
                runTimeLimit = Convert.ToInt32 (attr[1]);
                break;

            case "type":
                invType = (InventoryItemType)Enum.Parse(typeof(InventoryItemType), attr[1]);
                break;

            case "currency":
                    currency = (InventoryItemCurrency)Enum.Parse(typeof(InventoryItemCurrency), attr[1]);
                break;

            default:
                // Do nothing for other lines.
                break;
            }
        }
        // An item is created only when it has a positive id. Otherwise null is returned and
        // nothing is added.
        if (id > 0)
        {
            InventoryItem sourceItem = new InventoryItem(id, name, available, isNew, rank, price, currency, (int)invType, locked, buttonImage, 0, usage, description, details);

            // A locked item with no unlock price is unlocked as soon as it is read.
            if (sourceItem.IsLocked() && sourceItem.GetPriceToUnlock() == 0)
            {
                sourceItem.SetLocked(false);
            }

            if (addItemToInventory)
            {
                TASingleton<InventoryManager>.Instance.AddPowerup(sourceItem);
            }

            return sourceItem;

        }
        return null;
    }

    /// <summary>
    /// Processing message lines
    /// </summary>
    /// Example:
    /// type=BroadcastMessage, Assembly-CSharp;id=314;time=2014-03-05T01:29:16;serverId=&lt;guid&gt;;
    /// textKey=admin_message;textParams=Y,X,Z;data={'key1': 'value1'};
    protected void HandleMessages(String loadLine)
    {
        string[] lineItems = loadLine.Split(';');
        string messageType = null;
        string textKey = null;
        string text = null;
        string[] textParameters = new string[] {};
        string serverId = null;
        string data = null;
        int id = 0;
        // A message line without isNew is loaded as new, and one without a time gets the current
        // time.
        bool isNew = true;
        bool isActionExecuted = false;
        DateTime creationTime = DateTime.Now;
        
        foreach (String lineItem in lineItems)
        {
            string[] attr = lineItem.Split('=');
            switch(attr[0]) 
            {
            case "type":
                messageType = attr[1];
                break;
            case "id":
                id = Int32.Parse(attr[1]);
                break;
            case "time":
                creationTime = DateTime.ParseExact(attr[1], "yyyy'-'MM'-'dd'T'HH':'mm':'ss", null);
                break;
            case "serverId":
                serverId = attr[1];
                break;
            case "text":
                text = attr[1];
                break;
            case "textKey":
                textKey = attr[1];
                break;
            case "textParams":
                // Text parameters are comma-separated, so a parameter cannot contain ','.
                textParameters = attr[1].Split(',');
                break;
            case "data":
                data = attr[1];
                break;
            case "isNew":
                isNew = Boolean.Parse(attr[1]);
                break;
            case "isActionExecuted":
                isActionExecuted = Boolean.Parse(attr[1]);
                break;
            default:
                // Do nothing for other lines.
                break;
            }
        }

        // Expired messages are dropped here, so the next save no longer writes them.
        if (!TASingleton<MessageManager>.Instance.IsMessageExpired( creationTime ))
        {
            TASingleton<MessageManager>.Instance.AddUserMessageRaw(id, serverId, messageType, creationTime, text, isNew, isActionExecuted, data, textKey, textParameters);
        }
    }

    /// <summary>
    /// Handle the lines of gifts that are persisted to the profile
    /// </summary>
    /// Example: type=BabyOnBoard, Assembly-CSharp;from=&lt;sender id&gt;;to=&lt;recipient id&gt;;fromDisplayName=&lt;sender name&gt;;giftName=Baby+On+Board
    protected void HandleGifts(String loadLine)
    {
        string[] lineItems = loadLine.Split(';');
        string from = null;
        string fromDisplayName = null;
        string to = null;
        string giftName = null;
        string type = null;

        foreach (String lineItem in lineItems)
        {
            string[] attr = lineItem.Split('=');
            switch(attr[0]) 
            {
            case "type":
                type = attr[1];
                break;
            case "from":
                from = attr[1];
                break;
            case "fromDisplayName":
                fromDisplayName = attr[1];
                break;
            case "to":
                to = attr[1];
                break;
            case "giftName":
                giftName = attr[1];
                break;
            default:
                // Do nothing for other lines.
                break;
            }
        }

        // The type value must resolve through Type.GetType, for example "BabyOnBoard,
        // Assembly-CSharp", and the resulting class must derive from TrickOrTreat.
        TrickOrTreat trickOrTreat = (TrickOrTreat)Activator.CreateInstance(Type.GetType(type));
        
        trickOrTreat.from = from;
        trickOrTreat.fromDisplayName = fromDisplayName;
        trickOrTreat.to = to;
        trickOrTreat.giftName = giftName;
        
        TASingleton<GiftManager>.Instance.AddIncomingTrickOrTreat(trickOrTreat);
    }
    
    /// <summary>
    /// Handle the lines of store definitions that are persisted to the profile
    /// </summary>
    /// Example: special_offer_id=1;special_offer_start=2013-10-14T07:58:38;special_offer_end=2013-10-14T07:58:38;activated_special_offers=offer1,offer2,offer3
    protected void HandleStore(String loadLine)
    {
        string[] lineItems = loadLine.Split(';');
        
        DateTime startTime = Utility.NULL_DATETIME;
        DateTime endTime = Utility.NULL_DATETIME;
        string specialOfferdefId = null;
        List<string> offers = new List<string>();

        foreach (String lineItem in lineItems)
        {
            string[] attr = lineItem.Split('=');
            switch(attr[0]) 
            {
                case "special_offer_id":
                    specialOfferdefId = attr[1];
                    break;
                case "special_offer_start":
                    startTime = DateTime.ParseExact(attr[1], "yyyy'-'MM'-'dd'T'HH':'mm':'ss", null);
                    break;
                case "special_offer_end":
                    endTime = DateTime.ParseExact(attr[1], "yyyy'-'MM'-'dd'T'HH':'mm':'ss", null);
                    break;
                case "activated_special_offers":
                    // This list is replaced directly on the store, whether or not the line also
                    // holds a special offer.
                    TASingleton<StoreManager>.Instance.ActivatedSpecialOffers = new List<string>(attr[1].Split(','));
                    break;
                default:
                    // Do nothing for other lines.
                    break;
            }
        }

        // Only a line with special_offer_id sets the active offer. An expired offer is stored as
        // null, which clears it.
        if (specialOfferdefId != null)
        {
            ActiveSpecialOffer offer = new ActiveSpecialOffer();
            offer.def = TASingleton<StoreManager>.Instance.FindSpecialOfferDef(specialOfferdefId);
            offer.startTime = startTime;
            offer.expirationTime = endTime;
            if (offer.IsExpired())
            {
                offer = null;
            }
            TASingleton<StoreManager>.Instance.ActiveSpecialOffer = offer;
        }
    }

    //Handle Processing of Car Lines
    protected void HandleCars(String loadLine) 
    {
        string name = null;
        bool locked = false;
        string[] lineItems = loadLine.Split(';');
        
        foreach (String lineItem in lineItems)
        {
            string[] attr = lineItem.Split('=');
            switch(attr[0]) {
            
            case "name":
                name = attr[1];
                break;
            
            case "locked":
                locked = Convert.ToBoolean (attr[1]);
                break;

            case "selected_model":
                // The selected model and material go to GameSettings no matter which car line
                // holds them.
                TASingleton<GameSettings>.Instance.CarModel = attr[1];
                break;

            case "selected_material":
                TASingleton<GameSettings>.Instance.CarMaterial = attr[1];
                break;
            default:
                // Do nothing for other lines.
                break;
            }
        }
        
        if (name != null)
        { 
            // Update the Car lock status.
            CarModelDef newCar = TASingleton<CarModelManager>.Instance.FindModelByName(name);
            // Car names that no model matches are ignored.
            if (newCar != null)
            {
                newCar.locked = locked;
            }
        } 
    }
    
    //Handle Processing of Tasks
    protected void HandleTasks(String loadLine) 
    {
        
        //Parse Line Entries
        int id = 0;
        int taskId = 0;
        int sequence = 0;
        string name = null;
        string description = null;
        string scope = null;
        string taskElementName = null;
        string taskElementType = null;
        bool achieved = false;
        string taskElementFulfillmentClass = null;
        string taskElementPrefabBase = null;
        TaskState state= TaskState.UNKNOWN;

        bool creatingTask = false;
        // Lines containing "achieveind" are task elements and all other lines are tasks. The
        // element keys name and type mean something else on element lines.
        creatingTask = loadLine.Contains("achieveind");
        
        bool creatingTaskElement = !creatingTask;
        
        string[] lineItems = loadLine.Split(';');
        
        foreach (String lineItem in lineItems)
        {
            string[] attr = lineItem.Split('=');

            if(creatingTaskElement)
            {

                switch(attr[0]) {
                case "id":
                    id = Convert.ToInt32 (attr[1]);
                    break;
                case "taskId":
                    taskId = Convert.ToInt32 (attr[1]);
                    break;
                case "state":
                    state = (TaskState) Enum.Parse(typeof(TaskState), attr[1]);
                    break;
                case "name":
                    name = attr[1];
                    break;
                case "description":
                    description = attr[1];
                    break;
                case "scope":
                    scope = attr[1];
                    break;
                case "achieved":

                    break;
                case "seq":
                    sequence = Convert.ToInt32 (attr[1]);
                    break;
                default:
                    // Do nothing for other lines.
                    break;
                }

            }
            if(creatingTask)
            {
                switch(attr[0]) {
                case "name":
                    taskElementName = attr[1];
                    break;
                case "type":
                    taskElementType = attr[1];
                    break;
                case "achieveind":
                    achieved = Convert.ToBoolean(attr[1]);
                    break;
                case "fulfillmentRule":
                    taskElementFulfillmentClass = attr[1];
                    break;
                case "prefabname":
                    taskElementPrefabBase = attr[1];
                    break;
                default:
                    // Do nothing for other lines.
                    break;
                }

            }

        }
        
        //we parsed the Task part of the line, so add the Task to the list
        if (creatingTaskElement)
        {
            Task sourceTask = new Task (id, taskId, state, name, new ArrayList(), scope, sequence, description);

            // In case this is in debug mode we want to update the state of
            // the task list so that users are free to start at different levels.
            if (TASingleton<DebugManager>.Instance.startStage >=1)
            {
                int level = TASingleton<LevelManager>.Instance.GetLevelForStage(TASingleton<DebugManager>.Instance.startStage);
                sourceTask.setState(sourceTask.GetLevel() < level ? TaskState.ACHIEVED : TaskState.NEW);
            }

            TASingleton<TaskManager>.Instance.AddTask(sourceTask);
            // The id is remembered so that the element lines that follow attach to this task.
            // Elements must therefore come right after their task.
            lastCreateTaskId = id;
        }
        if (creatingTask)
        {
            Task targetTask = TASingleton<TaskManager>.Instance.FindTaskById(lastCreateTaskId); 
            TaskElement sourceTaskElement = TaskGenerator.GenerateTask(taskElementPrefabBase, taskElementName, taskElementType, achieved, taskElementFulfillmentClass);
            targetTask.AddTaskElement(sourceTaskElement);
        }

    }
    
    //Handle Processing of Rank Lines
    protected void HandleRank(String[] attr) 
    {
        if (attr[0] =="id")
        {
            TASingleton<RankManager>.Instance.SetId(Convert.ToInt32(attr[1]));
        }
        
        if (attr[0] =="rankname")
        {
            TASingleton<RankManager>.Instance.SetRankName(attr[1]);
        }

        if (attr[0] == "stageAttempts")
        {
            TASingleton<LevelManager>.Instance.AttemptsInCurrentStage = Convert.ToInt32(attr[1]);
        }

        if (attr[0] == "round")
        {
            // A debug start stage overrides the stored round.
            if (TASingleton<DebugManager>.Instance.startStage > 0) {
                TASingleton<LevelManager>.Instance.SetCurrentRound(
                TASingleton<LevelManager>.Instance.GetRoundForStage(TASingleton<DebugManager>.Instance.startStage));
            } else {
                TASingleton<LevelManager>.Instance.SetCurrentRound(Convert.ToInt32(attr[1]));
            }
        }
    }
}
