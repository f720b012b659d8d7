/*
 * Keeps global game settings on one object that outlives scene loads, reading part of them from
 * PlayerPrefs in Awake and writing them back in Save. Every property setter stores its value and
 * then raises the static On_SettingsChange event, so listeners hear of each assignment, but
 * nothing reaches PlayerPrefs until Save runs. Only the first instance's Awake loads anything: it
 * falls back to a device-based user id when none is stored and saves at once in that case, while
 * any later instance destroys its own game object. Many fields, such as tile size, zoom level,
 * server port and the developer values, are never loaded or saved and keep their inspector or
 * initializer values.
 */
using System;
using UnityEngine;

/// <summary>
/// Singleton sustains on all game scenes.
/// Contains global game settings.
/// </summary>
public class GameSettings : TASingleton<GameSettings> {

  public bool DumpRouteToTempFile = false;

  #region Member Vars

  /// <summary>
  /// The CarModel and CarMaterial getters fall back to these two constants whenever the backing
  /// field is null or empty.
  /// </summary>
  private const string DEFAULT_CAR_MODEL = "PickupTruck";
  private const string DEFAULT_CAR_MATERIAL = "pickup_truck_light_blue";

  //-- Main Camera ---\\
  private Camera mainCamera;

  //-- Run time saved ---\\
  [SerializeField]
  private string gameVersion = "1.0";
  [SerializeField]
  private RouteEnum route;
  [SerializeField]
  private string userId;
  [SerializeField]
  private int gameOver;
  [SerializeField]
  private float systemVolume = 0.5f;
  [SerializeField]
  private float snowLevel;
  [SerializeField]
  private double lon;
  [SerializeField]
  private double lat;
  [SerializeField]
  private bool enableTileCaching = true;
  [SerializeField]
  private bool displayGPSLoc;
  [SerializeField]
  private bool useMinimalPools;
  [SerializeField]
  private bool connectedToFacebook;
  [SerializeField]
  private bool invitedFacebookFriends;
  [SerializeField]
  private bool likedFacebookPage;
  [SerializeField]
  private bool followedTwitter;
  [SerializeField]
  private bool subscribedYoutube;
  [SerializeField]
  private bool wasPlayerNameSubmitted;
  [SerializeField]
  private string siteID;
  [SerializeField]
  private int difficulty;
  [SerializeField]
  private int lastCompletedStage;
  [SerializeField]
  private int serverBorderlineTileSize = 1;
  [SerializeField]
  private EnrichmentWorkProcess enrichmentProcess;

  //-- Developer ---\\
  [SerializeField]
  private float slowFactor = 1f;
  [SerializeField]
  private int carSpeedKPH = 55;

  //-- Map content ---\\
  [SerializeField]
  private int borderLines = 2; // A number from 1 - 3
  [SerializeField]
  private int tileSize = 256; // in pixels
  [SerializeField]
  private int screenHeight = 800; // in pixels
  [SerializeField]
  private int screenWidth = 480; // in pixels
  [SerializeField]
  private float unity_x = 1730.0f; // x car position
  [SerializeField]
  private float unity_y = 1500.0f; // y car position
  public bool logTexturesInfo = false;
  public string webServerURL;

  //-- Server ---\\
  [SerializeField]
  private string serverIP = "192.168.2.106";
  [SerializeField]
  private string serverPort = "9933";

  [SerializeField]
  private PoolManagerEnum poolManagerType = PoolManagerEnum.Base;

  [SerializeField]
  private GameState theGameState = GameState.GameNotReady;

  [SerializeField]
  private bool staticProfileData = true;

  [SerializeField]
  private NavSourceEnum movementMode = NavSourceEnum.GENERATED;

  [SerializeField]
  private float gpsTrackingFreq = 1f;

  [SerializeField]
  private int zoomLevel = 18;

  [SerializeField]
  private float pixelToMeter = 0.596f;

  [SerializeField]
  private float gameGetLocationFreq = 1.5f;

  [SerializeField]
  private bool enrichPerTile = true;

  [SerializeField]
  private int addDistancePerSec = 5;

  public bool saveMeEnabled = false;

  public int saveMePriceInGems = 1;

  [SerializeField]
  private bool showTutorial = true;

  [SerializeField]
  private bool soundOn = true;

  [SerializeField]
  private string carModel = DEFAULT_CAR_MODEL;

  [SerializeField]
  private string carMaterial = DEFAULT_CAR_MATERIAL;

  [SerializeField]
  private string profileLocalFileName = "PRF";

  [SerializeField]
  private string debugLocalFileName = "debug";

  /// <summary>
  /// Persisted as a single string under the TutorialMessagesShowed key; an absent key loads as
  /// empty.
  /// </summary>
  [SerializeField]
  private string tutorialMessagesShowed = string.Empty;
  #endregion

  #region properties

  public string TutorialMessagesShowed {
    get { return tutorialMessagesShowed; }
    // Like every setter in this region, it assigns the field and then raises On_SettingsChange.
    // Listeners therefore see the new value, but it stays in memory only until Save is called.
    set { tutorialMessagesShowed = value; RaiseEvent(); }
  }

  public string ProfileLocalFileName {
    get { return profileLocalFileName; }
    set { profileLocalFileName = value; RaiseEvent(); }
  }

  public string DebugLocalFileName {
    get { return debugLocalFileName; }
    set { debugLocalFileName = value; RaiseEvent(); }
  }
  public EnrichmentWorkProcess EnrichmentProcess {
    get { return enrichmentProcess; }
    set { enrichmentProcess = value; RaiseEvent(); }
  }

  public int AddDistancePerSec {
    get { return addDistancePerSec; }
    set { addDistancePerSec = value; RaiseEvent(); }
  }

  public bool EnrichPerTile {
    get { return enrichPerTile; }
    set { enrichPerTile = value; RaiseEvent(); }
  }

  public bool InvitedFacebookFriends {
    get { return invitedFacebookFriends; }
    set { invitedFacebookFriends = value; RaiseEvent(); }
  }

  public bool LikedFacebookPage {
    get { return likedFacebookPage; }
    set { likedFacebookPage = value; RaiseEvent(); }
  }

  public bool FollowedTwitter {
    get { return followedTwitter; }
    set { followedTwitter = value; RaiseEvent(); }
  }

  public bool SubscribedYoutube {
    get { return subscribedYoutube; }
    set { subscribedYoutube = value; RaiseEvent(); }
  }

  public bool ConnectedToFacebook {
    get { return connectedToFacebook; }
    set { connectedToFacebook = value; RaiseEvent(); }
  }

  public bool IsSoundOn {
    get { return soundOn; }
    set { soundOn = value; RaiseEvent(); }
  }

  /// <summary>
  /// Flips sound through the IsSoundOn property, so the change event fires. By default it then
  /// persists at once; passing false leaves the new state unsaved until a later Save.
  /// </summary>
  public void ToggleSound(bool saveSettings = true) {
    IsSoundOn = !IsSoundOn;
    if (saveSettings) {
      Save();
    }
  }

  public bool WasPlayerNameSubmitted {
    get { return wasPlayerNameSubmitted; }
    set { wasPlayerNameSubmitted = value; RaiseEvent(); }
  }

  public bool ShowTutorial {
    get { return showTutorial; }
    set { showTutorial = value; RaiseEvent(); }
  }

  public bool UseMinimalPools {
    get { return useMinimalPools; }
    set { useMinimalPools = value; RaiseEvent(); }
  }

  public int CarSpeedKPH {
    get { return carSpeedKPH; }
    set { carSpeedKPH = value; RaiseEvent(); }
  }

  public int Difficulty {
    get { return 1; }
    set { difficulty = value; RaiseEvent(); }
  }

  public int LastCompletedStage {
    get { return lastCompletedStage; }
    set { lastCompletedStage = value; RaiseEvent(); }
  }

  public float GameGetLocationFreq {
    get { return gameGetLocationFreq; }
    set { gameGetLocationFreq = value; RaiseEvent(); }
  }

  public float PixelToMeter {
    get { return pixelToMeter; }
    set { pixelToMeter = value; RaiseEvent(); }
  }

  public bool DisplayGPSLoc {
    get { return displayGPSLoc; }
    set { displayGPSLoc = value; RaiseEvent(); }
  }

  public int ZoomLevel {
    get { return zoomLevel; }
    set { zoomLevel = value; RaiseEvent(); }
  }

  public float GpsTrackingFreq {
    get { return gpsTrackingFreq; }
    set { gpsTrackingFreq = value; RaiseEvent(); }
  }

  public NavSourceEnum MovementMode {
    get { return movementMode; }
    set { movementMode = value; RaiseEvent(); }
  }

  public GameState TheGameState {
    set { theGameState = value; RaiseEvent(); }
  }

  public bool StaticProfileData {
    get { return staticProfileData; }
    set { staticProfileData = value; RaiseEvent(); }
  }

  public PoolManagerEnum PoolManagerType {
    get { return poolManagerType; }
    set { poolManagerType = value; RaiseEvent(); }
  }

  public string ServerPort {
    get { return serverPort; }
    set { serverPort = value; RaiseEvent(); }
  }

  public string ServerIP {
    get { return serverIP; }
    set { serverIP = value; RaiseEvent(); }
  }

  public double LON {
    get { return lon; }
    set { lon = value; RaiseEvent(); }
  }

  public double LAT {
    get { return lat; }
    set { lat = value; RaiseEvent(); }
  }

  public float Unity_X {
    get { return unity_x; }
    set { unity_x = value; RaiseEvent(); }
  }

  public float Unity_Y {
    get { return unity_y; }
    set { unity_y = value; RaiseEvent(); }
  }

  public int ScreenWidth {
    get { return screenWidth; }
    set { screenWidth = value; RaiseEvent(); }
  }

  public int ScreenHeight {
    get { return screenHeight; }
    set { screenHeight = value; RaiseEvent(); }
  }

  public int TileSize {
    get { return tileSize; }
    set { tileSize = value; RaiseEvent(); }
  }

  public int BorderLines {
    get { return borderLines; }
    set { borderLines = value; RaiseEvent(); }
  }

  public float SlowFactor {
    get { return slowFactor; }
    set { slowFactor = value; RaiseEvent(); }
  }

  public float SnowLevel {
    get { return snowLevel; }
    set { snowLevel = value; RaiseEvent(); }
  }

  public int ServerBorderlineTileSize {
    get { return serverBorderlineTileSize; }
    set { serverBorderlineTileSize = value; RaiseEvent(); }
  }

  public RouteEnum Route {
    get { return route; }
    set { route = value; RaiseEvent(); }
  }

  public string SiteID {
    get { return siteID; }
    set { siteID = value; RaiseEvent(); }
  }

  public string CarModel {
    // An empty or null field yields the default, e.g. carModel = "" returns "PickupTruck"; Awake
    // relies on this getter to supply its PlayerPrefs fallback.
    get { return !string.IsNullOrEmpty(carModel) ? carModel : DEFAULT_CAR_MODEL; }
    set { carModel = value; RaiseEvent(); }
  }

  public string CarMaterial {
    get { return !string.IsNullOrEmpty(carMaterial) ? carMaterial : DEFAULT_CAR_MATERIAL; }
    set { carMaterial = value; RaiseEvent(); }
  }

  public string UserId {
    get { return userId; }
    set { userId = value; RaiseEvent(); }
  }

  public int GameOver {
    get { return gameOver; }
    set { gameOver = value; RaiseEvent(); }
  }

  public float SystemVolume {
    get { return systemVolume; }
    // Unlike the other setters, this one also pushes the value to the global AudioListener volume
    // immediately. Awake writes the systemVolume field directly, so loading a stored volume does
    // not touch AudioListener.
    set { systemVolume = value;
           AudioListener.volume = value;
        RaiseEvent();
    }
  }

  public string GameVersion {
    get { return gameVersion; }
    set { gameVersion = value; RaiseEvent(); }
  }

  public bool EnableTileCaching {
    get { return enableTileCaching; }
    set { enableTileCaching = value; RaiseEvent(); }
  }
  #endregion

  public delegate void OnSettingsChangedHandler();
  /// <summary>
  /// Static, so subscribers attach to the type rather than to a particular instance, and they stay
  /// attached after a duplicate instance is destroyed.
  /// </summary>
  public static event OnSettingsChangedHandler On_SettingsChange;

  // Raise the OnSettingsChange event 
  void RaiseEvent() {
    // With no subscribers the event is null, and invoking it would throw a NullReferenceException.
    if (On_SettingsChange != null) {
      On_SettingsChange();
    }
  }

  public string GetDefaultUserId() {
    // Produces the same id on every call on a given device, which lets getUserName recognise the
    // fallback id by comparing against a fresh call.
    return "BYW_" + SystemInfo.deviceUniqueIdentifier;
  }

  #region Methods

  // Load settings from session
  public static bool created = false;
  /// <summary>
  /// The static created flag lets only the first instance load settings. A copy arriving with a
  /// later scene finds the flag set and destroys itself, leaving the loaded values in place.
  /// </summary>
  void Awake() {
    if (!created) {
      // PlayerPrefs.GetString returns an empty string for a missing key. The check below also
      // treats whitespace-only ids as missing and replaces them with the device-based id.
      userId = PlayerPrefs.GetString("User");
      bool forceSave = false;
      if (userId == null || userId.Trim().Length == 0) {
        userId = GetDefaultUserId();
        forceSave = true;
      }
      // This always replaces the serverIP inspector value, either with the stored address or with
      // a loopback default.
      serverIP = PlayerPrefs.GetString("SERVER_IP", "127.0.0.1");
      // Assigning through the Route property raises On_SettingsChange during Awake. Enum.Parse
      // ignores case but throws ArgumentException when the stored name matches no RouteEnum
      // member.
      Route = (RouteEnum) Enum.Parse(
        typeof(RouteEnum), 
        PlayerPrefs.GetString("Route", "NewYorkR1"),
        true
      );
      systemVolume = PlayerPrefs.GetFloat("SystemVolume", 0.5f);
      // Screen size is read from the main camera on every launch rather than from PlayerPrefs, and
      // Save never writes it.
      screenWidth = (int)Camera.mainCamera.GetScreenWidth();
      screenHeight = (int)Camera.mainCamera.GetScreenHeight();
      // A missing key loads as 1, so IsGameOver reports true until something sets gameOver to 0.
      gameOver = PlayerPrefs.GetInt("GameOver", 1);
      enableTileCaching = (PlayerPrefs.GetInt("EnableTileCaching", 1) == 1);

      invitedFacebookFriends = (PlayerPrefs.GetInt("InvitedFacebookFriends", 0) == 1);
      likedFacebookPage = (PlayerPrefs.GetInt("LikedFacebookPage", 0) == 1);
      followedTwitter = (PlayerPrefs.GetInt("FollowedTwitter", 0) == 1);
      subscribedYoutube = (PlayerPrefs.GetInt("SubscribedYoutube", 0) == 1);
      connectedToFacebook = (PlayerPrefs.GetInt("ConnectedToFacebook", 0) == 1);
      soundOn = (PlayerPrefs.GetInt("SoundOn", 1) == 1);
      wasPlayerNameSubmitted = (PlayerPrefs.GetInt("PlayerNameSubmitted", 0) == 1);
      // A missing key counts as true, so a first launch shows the tutorial; after that the stored
      // 0 or 1 decides.
      showTutorial = !PlayerPrefs.HasKey("ShowTutorial") || PlayerPrefs.GetInt("ShowTutorial", 1) == 1;
      siteID = PlayerPrefs.GetString("SiteID", "Site1");
      difficulty = PlayerPrefs.GetInt("Difficulty", 1);
      lastCompletedStage = PlayerPrefs.GetInt("LastCompletedStage", 0);
      // The current getter value serves as the fallback. Because Save deletes these keys, later
      // launches also end up with the inspector value or the default constant.
      carModel = PlayerPrefs.GetString("CarModel", CarModel);
      carMaterial = PlayerPrefs.GetString("CarMaterial", CarMaterial);

      // Reads the mode by name, ignoring case, with GENERATED as the default. As with Route, an
      // unknown stored name makes Enum.Parse throw.
      movementMode = (NavSourceEnum)Enum.Parse(
        typeof(NavSourceEnum),
        PlayerPrefs.GetString("MovementMode", NavSourceEnum.GENERATED.ToString()), true);

      tutorialMessagesShowed = PlayerPrefs.GetString("TutorialMessagesShowed", string.Empty);

      // Keeps this object alive across scene loads. Setting created afterwards makes any instance
      // created later take the destroy branch.
      DontDestroyOnLoad(gameObject);
      created = true;

      // Persists the freshly generated user id, so the next launch reads it from PlayerPrefs
      // instead of generating it again.
      if (forceSave) {
        Save();
      }
    }
    else {
      // A second instance removes its whole game object and skips all loading.
      Destroy(gameObject);
      return;
    }
  }

  // Use this for initialization
  void Start() {
    mainCamera = Camera.mainCamera;
  }

  /// <summary>
  /// Writes the in-memory fields back under the same keys Awake reads, with booleans stored as 1 or
  /// 0, then flushes PlayerPrefs with PlayerPrefs.Save.
  /// </summary>
  public void Save() {
    PlayerPrefs.SetString("SERVER_IP", ServerIP);
    PlayerPrefs.SetString("Route", System.Enum.GetName(typeof(RouteEnum), route));
    string tempUserId = PlayerPrefs.GetString("User");
    PlayerPrefs.SetString("User", userId);
    PlayerPrefs.SetFloat("SystemVolume", systemVolume);

    PlayerPrefs.SetInt("GameOver", gameOver);

    PlayerPrefs.SetString("MovementMode", System.Enum.GetName(typeof(NavSourceEnum), movementMode));
    PlayerPrefs.SetInt("EnableTileCaching", enableTileCaching ? 1 : 0);
    PlayerPrefs.SetInt("InvitedFacebookFriends", invitedFacebookFriends ? 1 : 0);
    PlayerPrefs.SetInt("LikedFacebookPage", likedFacebookPage ? 1 : 0);
    PlayerPrefs.SetInt("FollowedTwitter", followedTwitter ? 1 : 0);
    PlayerPrefs.SetInt("SubscribedYoutube", subscribedYoutube ? 1 : 0);
    PlayerPrefs.SetInt("ConnectedToFacebook", connectedToFacebook ? 1 : 0);
    PlayerPrefs.SetInt("SoundOn", soundOn ? 1 : 0);
    PlayerPrefs.SetInt("PlayerNameSubmitted", wasPlayerNameSubmitted ? 1 : 0);
    PlayerPrefs.SetInt("ShowTutorial", showTutorial ? 1 : 0);
    PlayerPrefs.SetInt("Difficulty", difficulty);
    PlayerPrefs.SetInt("LastCompletedStage", lastCompletedStage);

    // A null siteID leaves any previously stored SiteID untouched.
    if (siteID != null) {
      PlayerPrefs.SetString("SiteID", siteID);
    }

    // The car choice is removed rather than stored, so the next Awake takes it from the inspector
    // value or the default constants through the getters.
    PlayerPrefs.DeleteKey("CarModel");
    PlayerPrefs.DeleteKey("CarMaterial");

    PlayerPrefs.SetString("TutorialMessagesShowed", tutorialMessagesShowed);

    PlayerPrefs.Save();
  }

  /// <summary>
  /// The device-based fallback id maps to "Bomber", the listed ids map to fixed tester names, and
  /// any other id returns "No Guest User". Case order in the switch has no effect.
  /// </summary>
  public string getUserName() {
    if (UserId == GetDefaultUserId()) {
      return "Bomber";
    }
    switch (UserId) {
      case "User1": return "Tester Alpha";
      case "User2": return "Tester Bravo";
      case "User3": return "Tester Charlie";
      case "User4": return "Tester Delta";
      case "User6": return "Tester Foxtrot";
      case "User5": return "Tester Echo";
      case "User7": return "Tester Golf";
      default: return "No Guest User";
    }
  }

  /// <summary>
  /// Initialize GameSettings on Game scene loading
  /// </summary>
  public void Init4GameScene() {
  }

  /// <summary>
  /// Returns false whenever gameOver is 0 or the debug manager's nodeath flag is set. For example,
  /// the loaded default gameOver = 1 with nodeath false yields true.
  /// </summary>
  public bool IsGameOver() {
    if (gameOver == 0) {
      return false;
    }
    if (TASingleton<DebugManager>.Instance.nodeath) {
      return false;
    }
    return true;
  }
  #endregion
}
