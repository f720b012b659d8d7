/*
 * Builds the object pools for a fixed list of prefab definitions, one prefab at a time. Large
 * pools are split into batches, one per frame, and On_PoolsReady is raised when the last pool
 * exists. The class also keeps per-game flags. It registers a hosted game once, raises
 * On_GameReady once and starts the Navigator's movement coroutine. Reset clears these flags on a
 * restart while the pools stay built, and on application quit the pool manager is torn down.
 */
using UnityEngine;
using System.Collections;

/** 
 * This class uses the poolmanager and its configuration 
 * to observe the pools of usable gameobject.
 * In theory we could create more complex PoolManagerConfigurations
 * for independent pools: a pool per stage (landscape/map),
 * a pool of hero objects dependent on the customizer or varios
 * enemy vehicle pools for specific seqments with long view distances. 
 * */
public class GameWorldController : TASingleton<GameWorldController>
{
	public delegate void OnGameReadyHandler();
	public delegate void OnPoolsReadyHandler();
	public static event OnGameReadyHandler On_GameReady;
	public static event OnPoolsReadyHandler On_PoolsReady;

	public static Vector3 PYS_LOC_FOR_POOLING = new Vector3(-6000,-6000,-1000);
	public static Vector3 PYS_LOC_FOR_SPLASH = new Vector3(-5000,-5000,0); 
	public static int PROCESS_MAP_TILES=0, PROCESS_GO=1;
	/// <summary>
	/// The most objects created for one prefab in one step; ConfigPool splits larger pools into
	/// batches of this size.
	/// </summary>
	public static int POOL_BULK_SIZE=25;
	/// <summary>
	/// Size forced onto every definition when GameSettings.UseMinimalPools is on.
	/// </summary>
	public static int MIN_POOL_SIZE=0;
	
	/// <summary>
	/// Set once the hosted game is registered; Reset clears it, so a restart registers again.
	/// </summary>
	public bool registered=false;
	/// <summary>
	/// Guards GameWorldInitiaited so that On_GameReady fires once per game.
	/// </summary>
	public bool gameReady=false; 
	public bool mapInitiaited=false;
    public bool worldInitiaited=true;  
	/// <summary>
	/// poolsready and poolingStarted are only ever set to true, so the pools are built once per
	/// application run.
	/// </summary>
	private bool poolsready = false;
	private bool poolingStarted = false;
	/// <summary>
	/// numberOfPools is fixed before any pool is built, and PoolReady compares its running count
	/// against it.
	/// </summary>
	private int numberOfPools=0;
	private int numberOfPoolsReady=0;
	public int initialTileCount=0;
	
	/// <summary>
	/// Static per class: the first instance survives scene loads, and any later duplicate destroys
	/// itself in Awake.
	/// </summary>
	protected static bool created = false;
	void Awake() 
	{
		if (!created) 
		{		
			DontDestroyOnLoad(gameObject);
			created = true;  
		}
		else
		{
			Destroy(gameObject);
		}
	}	
	void Start (){
		
		// The coroutine sets poolingStarted before its first yield, so a later Init4GameScene does
		// not start a second run.
		StartCoroutine(InitialPool());
	
 	}  
	
	public bool IsPoolReady()
	{
		return poolsready;
	}
	
	void myinit()
	{
		Reset();
	}
    /// <summary>
    /// Registers at most once per game. This happens only in the Game scene, only in GameStarted or
    /// GameRestart state, and only when this client is hosting. It requires GameTaskMonitor to have
    /// a loaded task, because GetCurrentTask is dereferenced.
    /// </summary>
    public void HandleGamePreparations()
    {  
 		if(TASingleton<GameDirector>.Instance!=null && TASingleton<GameDirector>.Instance.getGameScene()==GameScene.Game)
		{
			if(TASingleton<GameDirector>.Instance.getGameState()==GameState.GameStarted ||
				TASingleton<GameDirector>.Instance.getGameState()==GameState.GameRestart
				)
			{
		        if(TASingleton<NetworkInterface>.Instance.getHosting() && !registered)
				{
					int rankId = TASingleton<RankManager>.Instance.GetId();
					int taskId = TASingleton<GameTaskMonitor>.Instance.GetCurrentTask().GetTaskId();

					TASingleton<SiteCacheManager>.Instance.InitializeGame();
	            	registered = true;
				}
			}
		}      
    }  
	/// <summary>
	/// Clears the per-game flags. Pooling starts here only if neither Start nor an earlier call has
	/// already begun it.
	/// </summary>
	public void Init4GameScene()
	{
		myinit();
		// Starts pooling only if it has not been started or finished yet.
		if(!poolsready && !poolingStarted)
			StartCoroutine(InitialPool());
	}
	
  	/// <summary>
  	/// Each ConfigPool is awaited before the next starts, so pools are created strictly in list
  	/// order.
  	/// </summary>
  	public IEnumerator InitialPool()
	{ 
		poolingStarted=true;
	  
		yield return 1;//wait for defs to be laoded 
		IPoolManagerConfig conf=new IPoolManagerConfig();  
	conf.addConfiguration(new PrefabLoadDefinition("GeneralCar05",20,"ENEMIES"));	
 	conf.addConfiguration(new PrefabLoadDefinition("GeneralCar07",20,"ENEMIES"));
   	conf.addConfiguration(new PrefabLoadDefinition("GeneralCar09",20,"ENEMIES"));
   	conf.addConfiguration(new PrefabLoadDefinition("GeneralCar10",10,"ENEMIES"));
   	conf.addConfiguration(new PrefabLoadDefinition("GeneralCar13",25,"ENEMIES"));
   	conf.addConfiguration(new PrefabLoadDefinition("GeneralCar15",10,"ENEMIES"));
   	conf.addConfiguration(new PrefabLoadDefinition("GeneralCar16",10,"ENEMIES"));
   	conf.addConfiguration(new PrefabLoadDefinition("GeneralCar17",10,"ENEMIES"));
	conf.addConfiguration(new PrefabLoadDefinition("GeneralCar18",10,"ENEMIES")); 
	conf.addConfiguration(new PrefabLoadDefinition("Thrower1",10,"ENEMIES"));
	conf.addConfiguration(new PrefabLoadDefinition("Thrower2",10,"ENEMIES"));
 	conf.addConfiguration(new PrefabLoadDefinition("Airplane01",10,"ENEMIES"));
	conf.addConfiguration(new PrefabLoadDefinition("AirBomb",10,"ENEMIES"));
	conf.addConfiguration(new PrefabLoadDefinition("BulletProjectile",30,"ENEMIES"));
	conf.addConfiguration(new PrefabLoadDefinition("SniperProjectile",10,"ENEMIES"));
	conf.addConfiguration(new PrefabLoadDefinition("MissleProjectile",10,"ENEMIES"));
	conf.addConfiguration(new PrefabLoadDefinition("RoofShooter1",20,"ENEMIES"));
	conf.addConfiguration(new PrefabLoadDefinition("Dynamite",10,"ENEMIES"));
	conf.addConfiguration(new PrefabLoadDefinition("Grenade",10,"ENEMIES"));  
	conf.addConfiguration(new PrefabLoadDefinition("BarrelStack01",20,"ENEMIES"));
	  
    conf.addConfiguration(new PrefabLoadDefinition("SimpleShot1",10,"BOMBS"));
	conf.addConfiguration(new PrefabLoadDefinition("TimeBomb1",10,"BOMBS"));
	conf.addConfiguration(new PrefabLoadDefinition("Landmine1",10,"BOMBS"));
	conf.addConfiguration(new PrefabLoadDefinition("TNTCrate1",10,"BOMBS")); 
	conf.addConfiguration(new PrefabLoadDefinition("RoadBlast",5,"BOMBS")); 
	conf.addConfiguration(new PrefabLoadDefinition("AirStrike",5,"BOMBS"));
	conf.addConfiguration(new PrefabLoadDefinition("Missile",20,"BOMBS")); 
	conf.addConfiguration(new PrefabLoadDefinition("TimeBomb2",50,"BOMBS")); 
	conf.addConfiguration(new PrefabLoadDefinition("Fire1",400, "BOMBS-INFERNO")); 
	   
	conf.addConfiguration(new PrefabLoadDefinition("Detonator-Tiny",10,"EXPLOSIONS-MAIN")); 
	conf.addConfiguration(new PrefabLoadDefinition("Detonator-Sparks",20,"EXPLOSIONS-MAIN"));
	conf.addConfiguration(new PrefabLoadDefinition("Detonator-TinyBullet",30,"EXPLOSIONS-MAIN"));
	conf.addConfiguration(new PrefabLoadDefinition("Detonator-Insanity",10,"EXPLOSIONS-OTHER"));
	conf.addConfiguration(new PrefabLoadDefinition("Detonator-Mega",10,"EXPLOSIONS-OTHER"));
	conf.addConfiguration(new PrefabLoadDefinition("Detonator-Chunks",10,"EXPLOSIONS-OTHER"));
	conf.addConfiguration(new PrefabLoadDefinition("Detonator-Carhit",20,"EXPLOSIONS-OTHER"));
	conf.addConfiguration(new PrefabLoadDefinition("Detonator-Multi",10,"EXPLOSIONS-OTHER"));
	conf.addConfiguration(new PrefabLoadDefinition("SmallCarHitEffect",30,"EXPLOSIONS-OTHER"));
	  
	conf.addConfiguration(new PrefabLoadDefinition("Coin1",50, "COINS"));
	conf.addConfiguration(new PrefabLoadDefinition("Coin2",50, "COINS"));
 	conf.addConfiguration(new PrefabLoadDefinition("Coin3",50, "COINS"));
 	conf.addConfiguration(new PrefabLoadDefinition("HealthBox1",7, "COINS"));
   	conf.addConfiguration(new PrefabLoadDefinition("SurpriseBox1",7, "COINS"));
   	conf.addConfiguration(new PrefabLoadDefinition("BadSurpriseBox1",5, "COINS"));
 	conf.addConfiguration(new PrefabLoadDefinition("2xCombo",5, "COINS"));
	conf.addConfiguration(new PrefabLoadDefinition("3xCombo",5, "COINS"));
	conf.addConfiguration(new PrefabLoadDefinition("4xCombo",5, "COINS"));
	conf.addConfiguration(new PrefabLoadDefinition("SuperCombo",5, "COINS")); 
    
	conf.addConfiguration(new PrefabLoadDefinition("MapTile",100, "TILES"));
	conf.addConfiguration(new PrefabLoadDefinition("BSchool.1",5, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("BSchool.2",5, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("BSchool.4",5, "BUILDINGS"));
	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-103",40, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-106",20, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-107",20, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-108",25, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-301",20, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-305",100, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-307",80, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-308",20, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-201",100, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-202",20, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-203",20, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("NYC-B-205",30, "BUILDINGS"));
   	conf.addConfiguration(new PrefabLoadDefinition("TrafficLight",20, "TRAFFIC-LIGHTS"));
   	conf.addConfiguration(new PrefabLoadDefinition("RealTree3",100, "TREES"));
   	conf.addConfiguration(new PrefabLoadDefinition("RealTree2",60, "TREES"));
   	conf.addConfiguration(new PrefabLoadDefinition("RealTree6",55, "TREES"));
   	conf.addConfiguration(new PrefabLoadDefinition("RealTree8",50, "TREES"));
	conf.addConfiguration(new PrefabLoadDefinition("RoadPiece",1000, "ROADVECTORS"));
  	
	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-EmpireState",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCAmericanMuseumNHistory",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCTimeSQ2",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCMadisonSQRGarden",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCNYU1",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCNYU2",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCNYU3",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCCityhall",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCWS.1",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCWS.2",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCWS.3",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCWS.4",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCWS.5",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCWS.6",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCWS.7",1, "LANDMARKS", true));
   	conf.addConfiguration(new PrefabLoadDefinition("Lndmrk-NYCWS.8",1, "LANDMARKS", true));
    
	// One frame's pause between building the list and creating the pools.
	yield return null;
	
	// The total must be known before the first pool finishes, or PoolReady could not tell which
	// pool is the last.
	numberOfPools=conf.PrefabLoadDefinitionList.Count;
	foreach(PrefabLoadDefinition p in conf.PrefabLoadDefinitionList)
	{ 
		IPoolManagerConfig splitConf=new IPoolManagerConfig();
		// Overrides the size before the pool is created. A size of 0 takes the direct Init path in
		// ConfigPool.
		if(TASingleton<GameSettings>.Instance.UseMinimalPools){
			p.size=MIN_POOL_SIZE;
		}
		yield return StartCoroutine(ConfigPool(p));
	}   
 	poolsready=true;
	
 }
	
	/// <summary>
	/// Creates one prefab's pool. A pool of up to POOL_BULK_SIZE objects is created with a single
	/// Init call. A larger pool starts with one batch and grows through AddPoolSpace, yielding a
	/// frame after each full batch. For size 100: Init creates 25, leaving 75. Two loop passes add
	/// 25 each, leaving 25, which is not above 25, so the final call adds 25, for 100 in total. For
	/// size 30: Init creates 25, the loop is skipped, and the final call adds 5.
	/// </summary>
	public IEnumerator ConfigPool(PrefabLoadDefinition conf)
	{
		IPoolManagerConfig splitConf=new IPoolManagerConfig();
	
		if(conf.size>POOL_BULK_SIZE){
			
			int start=conf.size-POOL_BULK_SIZE;
			// This changes the caller's definition object: afterwards its size reads
			// POOL_BULK_SIZE rather than the requested total.
			conf.size=POOL_BULK_SIZE;
			splitConf.addConfiguration(conf);
			GameServerProxy.getPoolManager().Init(splitConf);
			
			while(start>POOL_BULK_SIZE){
				GameServerProxy.getPoolManager().AddPoolSpace(conf.prefabname, POOL_BULK_SIZE);
				start-=POOL_BULK_SIZE;
				yield return null;
			}
			// Adds the remainder, which is between 1 and POOL_BULK_SIZE objects.
			GameServerProxy.getPoolManager().AddPoolSpace(conf.prefabname, start);
		}else{
			splitConf.addConfiguration(conf);
			GameServerProxy.getPoolManager().Init(splitConf);
		}
		PoolReady();
		yield return null;
	}
	/// <summary>
	/// Listeners receive On_PoolsReady before poolsready is set, so IsPoolReady still returns false
	/// inside their handlers.
	/// </summary>
	private void PoolReady(){
		numberOfPoolsReady++;
		if(numberOfPoolsReady==numberOfPools)
		{//All pools are ready to use
			On_PoolsReady();
			poolsready=true;
		}
	}
	public bool GetGameReady(){
		return gameReady;
	}
	/// <summary>
	/// Runs once per game. It marks the world initiated and raises On_GameReady, from which
	/// GameTaskMonitor starts its timer for timed tasks. It then runs the Navigator's StartMoving
	/// coroutine on this object.
	/// </summary>
	public void GameWorldInitiaited()
	{   
		if(!gameReady)
		{	
			worldInitiaited=true; 
			On_GameReady();
			gameReady=true;
			StartCoroutine(TASingleton<Navigator>.Instance.StartMoving());	
		}
	} 
	
	public void RunAfterRestartGameScene()
	{	
		Reset();
	}
	
	/// <summary>
	/// Clears per-game state only; poolsready and the pools are kept, so a restart reuses them.
	/// </summary>
	protected void Reset()
	{
 		registered=false;
		gameReady=false; 
		mapInitiaited=false;
    	worldInitiaited=true;  
		initialTileCount=0; 
	} 
	 void OnEnable()
	{
  	}	
	void OnDisable(){	 
 	}
	void OnDestroy(){  
     }
	public void OnApplicationQuit ()
	{
		// Reads the pool manager's minimal state before destroying the pool manager.
		GameServerProxy.getPoolManager().GetMinimalState();
		GameServerProxy.getPoolManager().Destroy();
	}
	
} //END GameWorldController
