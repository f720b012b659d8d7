/*
 * Holds connection and screen settings as static fields so any code can read them without an
 * instance. The first instance's Awake makes its GameObject survive scene loads and copies the
 * values from GameSettings; later instances destroy themselves. Init4GameScene repeats the copy.
 * getPoolManager hands out one shared BaseObjectPoolManager when PoolManagerType is Base. While
 * enabled, the component is subscribed to GameDirector's restart-to-home event.
 */
using UnityEngine;

public class GameServerProxy : TASingleton<GameServerProxy> {

	/// <summary>
	/// Created lazily by getPoolManager on first use and then returned to every caller.
	/// </summary>
	protected static IObjectPoolManager manager;
	
	public static PoolManagerEnum PoolManagerType = PoolManagerEnum.Base;
	public static string SERVER_PORT = "9933";
	public static string SERVER_IP = "192.168.2.106";


	public static float UNITY_X = 1730f;
	public static float UNITY_Y = 1500f;
	public static int SCREEN_W = 480;
	public static int SCREEN_H = 800;  
	public static int TILE_SIZE = 256;
	public static int BORDER_LINES = 2;
	public static string UN_LIST_OBJECT = "OtherLayer";

    //Retain this GameServerProxy object across scenes
    protected static bool created = false;

    private void Awake() {
    	if (!created) {
        	// this is the first instance to be created...make it persist
            DontDestroyOnLoad(this.gameObject);
            init();
            created = true;
        } else {
        	// a GameServerProxy already exists and has been initialized, remove this one
            Destroy(this.gameObject);                
        }
    }
	
	public void Init4GameScene() {
		init();
	}
	
	private void init() {
		PoolManagerType = TASingleton<GameSettings>.Instance.PoolManagerType;
		SERVER_PORT = TASingleton<GameSettings>.Instance.ServerPort;
		SERVER_IP = TASingleton<GameSettings>.Instance.ServerIP;
		UNITY_X = TASingleton<GameSettings>.Instance.Unity_X;
		UNITY_Y = TASingleton<GameSettings>.Instance.Unity_Y;
		SCREEN_W = TASingleton<GameSettings>.Instance.ScreenWidth;
		SCREEN_H = TASingleton<GameSettings>.Instance.ScreenHeight;  
		TILE_SIZE = TASingleton<GameSettings>.Instance.TileSize;
		BORDER_LINES = TASingleton<GameSettings>.Instance.BorderLines;
	}
	// Use this for initialization
	void Start () {
	}
	void Update () {


	}

	/// <summary>
	/// Returns null for every PoolManagerType other than Base, so callers must handle null.
	/// </summary>
	public static IObjectPoolManager getPoolManager() {
		if (PoolManagerType == PoolManagerEnum.Base) {
			if (manager == null) {
				manager = new BaseObjectPoolManager();
			}
			return manager;
		}
		return null;
	}

	public static int getRoomIDForStaticJoin() 
	{
		return 0;
	}
	
	public void RunAfterRestartGameScene() {
		
	}
	
	public void On_GameRestartToHome() {

	}
	
	void OnEnable() {
		GameDirector.On_GameRestartToHome += new GameDirector.OnGameRestartToHomeBroadcastHandler(On_GameRestartToHome);
	}
	
	/// <summary>
	/// Removing a handler that is not subscribed does nothing, so removing it in both OnDisable and
	/// OnDestroy is harmless.
	/// </summary>
	void OnDisable() {
		GameDirector.On_GameRestartToHome -= new GameDirector.OnGameRestartToHomeBroadcastHandler(On_GameRestartToHome);
	}
	
	void OnDestroy(){
		GameDirector.On_GameRestartToHome -= new GameDirector.OnGameRestartToHomeBroadcastHandler(On_GameRestartToHome);
	}
}
