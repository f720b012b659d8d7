/*
 * Persistent singleton that sets up and restarts the gameplay singletons and turns task and stage
 * outcomes into a single On_GameStop broadcast. GameDirector calls Init4GameScene on a first start
 * and RunAfterRestartGameScene on restarts, and each walks a fixed list of singletons in order. It
 * also publishes unscaled frame time through the static realDeltaTime and counts memory warnings
 * until the next restart reports them. It decides whether ads may show and returns objects to a
 * pool or destroys them after a delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameManager : TASingleton<GameManager>
{
	/// <summary>
	/// Same guard as GameDirector: the first instance survives scene loads, and later ones destroy
	/// their own GameObject.
	/// </summary>
	protected static bool created = false;
    public delegate void OnGameStopHandler();
	public static event OnGameStopHandler On_GameStop;
	public delegate void OnGameQuitHandler();
	public static event OnGameQuitHandler On_GameQuit;

	protected SegmentTimer timer;
	private int memWarningCounter = 0;
	public static float realDeltaTime;
	private float lastRealTime;
	
	public AdsActivator AdComp;
	
	// Awake is called when the script instance is being loaded.
	void Awake()
	{
		if(!created)
		{
			DontDestroyOnLoad(gameObject);
			created = true;
			
			memWarningCounter = 0;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Registering the name makes GameDirector.maintain mark this object again before each
		// scene change.
		TASingleton<GameDirector>.Instance.register("GameManager");
		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
		AdComp = GetComponent<AdsActivator>();
		// Seeded here so the first Update measures from Start rather than from app launch.
		lastRealTime = Time.realtimeSinceStartup;
		
		
		
		AdComp.InitAdsFramework();
	}

	void Update()
	{
		// realtimeSinceStartup is not affected by Time.timeScale, so this delta keeps counting
		// while the game is paused with a time scale of 0.
		realDeltaTime = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
	}

	public void Init4LobbyScene()
	{
		TASingleton<GameTaskMonitor>.Instance.Init4LobbyScene();
	}

	public bool ShouldDisplayMainMenuAds()
	{
		// Example: a calculated level of 2 with no purchase gives true here but false in
		// ShouldDisplayGameOverAds, which needs level 3; any purchase turns both off.
		return TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel() >= 2 && !TASingleton<StoreManager>.Instance.HasUserPerformendAnyPurchase();
	}

	public bool ShouldDisplayGameOverAds()
	{
		return TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel() >= 3 && !TASingleton<StoreManager>.Instance.HasUserPerformendAnyPurchase();
	}
	
	/// <summary>
	/// Reached from GameDirector.On_StartSoloHost on a first start; the singletons are prepared in
	/// the order listed.
	/// </summary>
	public void Init4GameScene()
	{
		TASingleton<WeatherGen>.Instance.Init4GameScene();
		TASingleton<CollectableManager>.Instance.Init4GameScene();
		TASingleton<TerrainGen>.Instance.Init4GameScene();
		TASingleton<RoadGenerator>.Instance.Init4GameScene();
		TASingleton<ScoreManager>.Instance.Init4GameScene();
		TASingleton<TrafficManager>.Instance.Init4GameScene();
		TASingleton<Navigator>.Instance.Init4GameScene();
		TASingleton<HealthManager>.Instance.Init4GameScene();
		TASingleton<GameTaskMonitor>.Instance.Init4GameScene();
		TASingleton<GameSettings>.Instance.Init4GameScene();
		TASingleton<GameServerProxy>.Instance.Init4GameScene();
		TASingleton<FuelManager>.Instance.Init4GameScene();
		TASingleton<GestureManager>.Instance.Init4GameScene();
		TASingleton<WeaponManager>.Instance.Init4GameScene();
		TASingleton<PUManager>.Instance.Init4GameScene();
		TASingleton<WaveManager>.Instance.Init4GameScene();
		TASingleton<LevelManager>.Instance.Init4GameScene();
		TASingleton<SiteCacheManager>.Instance.Init4GameScene();
		TASingleton<CarModelManager>.Instance.Init4GameScene();
		TASingleton<ObstacleSpawner>.Instance.Init4GameScene();
		TASingleton<GeneralCarSpawner>.Instance.Init4GameScene();
		TASingleton<AirplaneSpawner>.Instance.Init4GameScene();
		TASingleton<GiftManager>.Instance.Init4GameScene();
		TASingleton<WorldSetupManager>.Instance.Init4GameScene();

		// The timer is only assigned here, so GameTimer needs Init4GameScene to have run first.
		if(timer == null)
		{
			timer = TASingleton<GameManager>.instance.GetComponent<SegmentTimer>();
		}
		
		// The unload runs in a coroutine so that it comes after this frame's setup.
		StartCoroutine(CleanResources());
	}

	public IEnumerator CleanResources()
	{
		// allow for GC collection initiated from previous scenes to finish
		yield return null;

		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
	
	public void RunAfterRestartGameScene()
	{
		// Covers mostly the same singletons as Init4GameScene, for a restart, and begins by
		// resetting the pre-game world builder's progress.
		TASingleton<PreGameWorldBuilder>.Instance.ResetProgress();
		TASingleton<CollectableManager>.Instance.RunAfterRestartGameScene();
		TASingleton<WeatherGen>.Instance.RunAfterRestartGameScene();
		TASingleton<TerrainGen>.Instance.RunAfterRestartGameScene();
		TASingleton<RoadGenerator>.Instance.RunAfterRestartGameScene();
		TASingleton<GameWorldController>.Instance.RunAfterRestartGameScene();
		TASingleton<Navigator>.Instance.RunAfterRestartGameScene();
		TASingleton<FuelManager>.Instance.RunAfterRestartGameScene();
		TASingleton<HealthManager>.Instance.RunAfterRestartGameScene();
		TASingleton<ScoreManager>.Instance.RunAfterRestartGameScene();
		TASingleton<TrafficManager>.Instance.RunAfterRestartGameScene();
		TASingleton<TerrainGen>.Instance.RunAfterRestartGameScene();
		TASingleton<GameServerProxy>.Instance.RunAfterRestartGameScene();
		TASingleton<GestureManager>.Instance.RunAfterRestartGameScene();
		TASingleton<WeaponManager>.Instance.RunAfterRestartGameScene();
		TASingleton<PUManager>.Instance.RunAfterRestartGameScene();
		TASingleton<WaveManager>.Instance.RunAfterRestartGameScene();
		TASingleton<LevelManager>.Instance.RunAfterRestartGameScene();
		TASingleton<SiteCacheManager>.Instance.RunAfterRestartGameScene();
		TASingleton<CarModelManager>.Instance.RunAfterRestartGameScene();
		TASingleton<ObstacleSpawner>.Instance.RunAfterRestartGameScene();
		TASingleton<GeneralCarSpawner>.Instance.RunAfterRestartGameScene();
		TASingleton<AirplaneSpawner>.Instance.RunAfterRestartGameScene();
		TASingleton<GiftManager>.Instance.RunAfterRestartGameScene();
		
		// Warnings counted by ReceivedMemoryWarning since the last restart are reported once and
		// the count is reset; a count of 0 reports nothing.
		if(memWarningCounter > 0)
		{
			Analytics.MemoryWarning(memWarningCounter);
			memWarningCounter = 0;
		}
		
		TASingleton<WorldSetupManager>.Instance.RunAfterRestartGameScene();

		// Frees assets that have no references left after the restart hooks ran.
		Resources.UnloadUnusedAssets();
	}
	
	public void WaitAndKill(GameObject obj, float duration)
	{
		StartCoroutine(WaitAndKillCR(obj, duration));
	}
	
	private IEnumerator WaitAndKillCR(GameObject obj, float duration)
	{
		yield return new WaitForSeconds(duration);
		// Objects with a Poolable component go back to the pool manager for reuse; all others are
		// destroyed.
		if(obj.GetComponent<Poolable>()!=null)
		{
			GameServerProxy.getPoolManager().returnGameObject(obj);
		}
		else
		{
			Destroy(obj);
		}
	}
	
	public void On_OutOfHealth()
	{
	}
	
	/// <summary>
	/// StageFailed and the three task outcome handlers all raise the same On_GameStop, and the task
	/// id is not passed on.
	/// </summary>
	public void StageFailed ()
	{
		On_GameStop();
	}
	
	public void On_TaskComplete(int taskid)
	{
		On_GameStop();
	}
	
	public void On_TaskFailed(int taskid)
	{
		On_GameStop();
	}
	
	public void On_TaskCanceled(int taskid)
	{
		On_GameStop();
	}
	
	public void QuitGame()
	{
		On_GameQuit();
	}
	
	public float GameTimer()
	{
		return timer.TimePassedSinceStart();
	}
	
	public void ReceivedMemoryWarning(string message)
	{
		// Only counted here; RunAfterRestartGameScene reports the count and resets it.
		memWarningCounter++;
	}

	private void RemoveWarning()
	{
	}
	
	/// <summary>
	/// Subscribed on enable and removed on both disable and destroy; the second removal is a no-op.
	/// </summary>
	private void OnEnable()
	{
		HealthManager.On_OutOfHealth += new HealthManager.OutOfHealthHandler(On_OutOfHealth);
		GameTaskMonitor.On_TaskComplete += new GameTaskMonitor.OnTaskCompleteHandler(On_TaskComplete);
		GameTaskMonitor.On_TaskFailed += new GameTaskMonitor.OnTaskFailedHandler(On_TaskFailed);
		GameTaskMonitor.On_TaskCanceled += new GameTaskMonitor.OnTaskCanceledHandler(On_TaskCanceled);
	}
		
	private void OnDisable()
	{
		HealthManager.On_OutOfHealth -= new HealthManager.OutOfHealthHandler(On_OutOfHealth);
		GameTaskMonitor.On_TaskComplete -= new GameTaskMonitor.OnTaskCompleteHandler(On_TaskComplete);
		GameTaskMonitor.On_TaskFailed -= new GameTaskMonitor.OnTaskFailedHandler(On_TaskFailed);
		GameTaskMonitor.On_TaskCanceled -= new GameTaskMonitor.OnTaskCanceledHandler(On_TaskCanceled);
	}
	
	private void OnDestroy()
	{
		HealthManager.On_OutOfHealth -= new HealthManager.OutOfHealthHandler(On_OutOfHealth);
		GameTaskMonitor.On_TaskComplete -= new GameTaskMonitor.OnTaskCompleteHandler(On_TaskComplete);
		GameTaskMonitor.On_TaskFailed -= new GameTaskMonitor.OnTaskFailedHandler(On_TaskFailed);
		GameTaskMonitor.On_TaskCanceled -= new GameTaskMonitor.OnTaskCanceledHandler(On_TaskCanceled);
	}
	
	public void OnApplicationQuit()
	{
	}
}
