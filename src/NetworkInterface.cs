/*
 * Switches the game between generated and GPS movement setups and handles web server requests,
 * persisting across scene loads. SetServerMode reads the movement mode from GameSettings and sets
 * the network mode, enrichment process, navigator source and location monitoring to match.
 * Leaderboard loading and player updates run as coroutines on this component and pass results to
 * LeaderboardManager. Hosting and joining are plain flags; setHosting also starts game
 * preparations in GameWorldController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetworkInterface : TASingleton<NetworkInterface>
{
	private bool hosting              = false;
	private bool joinedTA             = false;
	private bool connected            = false;
	private GameObjectLocation loc    = new GameObjectLocation (0,0);
	public bool gpsconnected          = false;
	public bool wifiav                = false;
	private int totalNumOfSpawnGO     = 0;
	
	public delegate void OnFirstPointReceivedHandler(NavInfo nav);
	
	public delegate void OnSystemReadyHandler();
	
	private short pointseqcounter     = 0;
	private SortedList points         = new SortedList();
	private short curIndex            = 2;
	/// <summary>
	/// Starts at NOSERVER; SetServerMode overwrites it with NOSERVER or SOLO depending on the
	/// movement mode.
	/// </summary>
	private NetworkModeEnum netMode = NetworkModeEnum.NOSERVER;
	public  string viewNetMode        = null;
	public  NetworkType contype       = NetworkType.NetworkReachableViaWiFi;
	
	
	public NetworkInterface ()
	{
	}
	
	public NetworkModeEnum NetMode {
		get {
			return netMode;
		}
		set {
			netMode = value;
		}
	}


	public static event OnFirstPointReceivedHandler On_FirstPointArrived;
	public static event OnSystemReadyHandler On_SystemReady;


	public static string SEND_ROUTE_POINT = "SendRoutePoint";
	public static string SEND_HOST_TA     = "SendHostTA";
	public static string SEND_JOIN_TA     = "SendJoinTA";
	public static char[] SEPS             = {',','\n','\r'};

	
	protected static bool created        = false;

	/**
	 * Initialization
	 */
	void Awake ()
	{
		// Only the first instance survives scene loads; any later one fires On_SystemReady through
		// the singleton's Instance and then removes its own game object.
		if (!created) {
			DontDestroyOnLoad (gameObject);
			created          = true;			
		}
		else {
			TASingleton<NetworkInterface>.Instance.setReady();
			Destroy(this.gameObject);
		}
	}

	/**
	 * To register game object to game director providing central access to all game objects
	 */
	void Start () {
		TASingleton<GameDirector>.Instance.register("NetworkInterface");
	}

	public void  SetServerMode() {
		// Both checks test the same mode value, so at most one branch runs; any other movement
		// mode leaves all settings untouched.
		if(TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED)
		{
			TASingleton<NetworkInterface>.Instance.netMode = NetworkModeEnum.NOSERVER;
			TASingleton<GameSettings>.Instance.EnrichmentProcess = EnrichmentWorkProcess.LOCAL;
			TASingleton<Navigator>.Instance.navSource = NavSourceEnum.GENERATED;
			Disconnect ();
			
			// Start campain map cache for SAC tiles now
			TASingleton<SiteCacheManager>.Instance.StartCampainMode();
		}
		if(TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GPS)
		{
			TASingleton<NetworkInterface>.Instance.netMode = NetworkModeEnum.SOLO;
			TASingleton<GameSettings>.Instance.EnrichmentProcess = EnrichmentWorkProcess.SERVER_LIVE;
			TASingleton<Navigator>.Instance.navSource = NavSourceEnum.GPS;
			// make sure location manager is connected
			if(!TASingleton<LocationManager>.Instance.CheckConnected()) {
				TASingleton<LocationManager>.Instance.Connect ();
			}
			TASingleton<LocationManager>.Instance.StartLocationMonitoring();
		}		
	}

	void OnApplicationQuit() {
		Resources.UnloadUnusedAssets();
	}

	public void Restart() {
		// Reconnects only in GPS mode and only while gpsconnected is false.
		if(TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GPS && !gpsconnected)
			TASingleton<LocationManager>.Instance.Connect ();
	}
	
	public void Disconnect () 
	{
		if (gpsconnected) {
			TASingleton<LocationManager>.Instance.Stop ();
		} 
	}
	
	public IEnumerator TestWIFIConnection () 
	{
		float timeTaken = 0;
		float maxTime = 2;
		
		// Runs as long as the coroutine lives, starting a new ping to ServerIP after the previous
		// one finishes or times out, so wifiav keeps tracking reachability.
		while(true)
		{
		 	Ping testPing = new Ping (TASingleton<GameSettings>.Instance.ServerIP);
		 	timeTaken = 0.0f;
		
			while(!testPing.isDone) {
				timeTaken += Time.deltaTime;
				// Waiting is measured in frame time, and after more than 2 seconds the ping is
				// given up and wifiav cleared. Example: at 60 fps the timeout is reached on about
				// the 121st frame.
				if (timeTaken > maxTime) 
				{
					wifiav = false;
					break;
				}
				yield return null;
			}
		
			// Only a ping that completed within maxTime sets wifiav true; a timed-out one leaves
			// timeTaken above maxTime and skips this.
			if (timeTaken <= maxTime) {
				wifiav = true;
			}
		
			yield return null;	
		}
	}
	
	public void HostTA() 
	{
		// Hosting is set first, so game preparations run before the joined flag is raised.
		setHosting();
		setJoining();
	}
	
	public void LoadLeaderboard() 
	{
		StartCoroutine(RequestLeaderboard());
	}
	
	private IEnumerator RequestLeaderboard() 
	{
		WWW www = new WWW(TASingleton<GameSettings>.Instance.webServerURL + "/leaderboard");
		yield return www;
		// A non-null error is passed to LeaderboardManager as text; otherwise the response body is
		// parsed and the resulting Leaderboard handed over.
		if(www.error != null) {
			TASingleton<LeaderboardManager>.Instance.LeaderboardLoadingFailed(www.error);
			yield return null;
		} else {
			LeaderboardParser parser = new LeaderboardParser(www.text);
			Leaderboard leaderboard = parser.Parse();
			TASingleton<LeaderboardManager>.Instance.LeaderboardLoaded(leaderboard);
			yield return null;
		}
	}

	public void PostPlayerStats(PlayerStatsNetworkTransform info) 
	{
		
	}

	public void UpdatePlayer(PlayerStatsNetworkTransform info) 
	{
		// A NoUpdate mode skips the request entirely, whatever profile or balance data the object
		// carries.
		if (BalanceUpdateMode.NoUpdate == info.GetBalanceUpdateMode())
		{
			return;
		}
		StartCoroutine(DoUpdateFullPlayerData(info));
	}
	
	private IEnumerator DoUpdateFullPlayerData(PlayerStatsNetworkTransform info)
	{
		WWWRequest request = new WWWRequest();
		// The username is always sent, and the other fields depend on which setters were called on
		// info. Example: after only SetBalance, the post carries username, rank, score, distance
		// and enemies but no displayName.
		request.AddField("username", TASingleton<GameSettings>.Instance.UserId);
		
		if (info.IsProfileUpdate())
		{
			request.AddField("displayName", info.GetProfile().DisplayName);
		}
		if (info.IsBalanceUpdate())
		{
			request.AddField("rank", TASingleton<RankManager>.Instance.GetRank());
			request.AddField("score", info.GetBalance().Score);
			request.AddField("distance", info.GetBalance().Distance);
			request.AddField("enemies", info.GetBalance().EnemiesKilled);
		}

		WWW www = request.CreatePostRequest(TASingleton<GameSettings>.Instance.webServerURL + "/updateplayer");
		yield return www;
		if(www.error != null)
		{
			yield return null;
		}
	}

	public bool getHosting() {
		return hosting;
	}
  
	public void setHosting() {
		hosting = true;
		// Setting the flag also triggers game preparations, unlike resetHosting, which only clears
		// it.
		TASingleton<GameWorldController>.Instance.HandleGamePreparations();
	}
  
	public void resetHosting() {
		hosting = false;
	}
	
	public void setJoining() {
		joinedTA = true;
	}
	
	public void resetJoining() {
		joinedTA = false;
	}
  
	public bool getJoinTA() {
		return joinedTA;
	}
	
	public void setReady() {
		On_SystemReady();
	}
	
	public void  setTotalSpawnGO(int total) {
		totalNumOfSpawnGO = total;
	}

	public void  incTotalSpawnGO(int total) {
		// Adds to the running count rather than replacing it, as setTotalSpawnGO does.
		totalNumOfSpawnGO += total;
	}
	
	public void RunAfterRestartGameScene() {
		// Runs the same preparations as setHosting without touching the hosting flag.
		TASingleton<GameWorldController>.Instance.HandleGamePreparations();
	}
}
