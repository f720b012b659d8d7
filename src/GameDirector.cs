/*
 * Keeps one persistent director that tracks the game's lifecycle state and current scene, drives
 * scene changes, and tells other singletons when to set up or reset. Readiness events move the
 * static state from GameNotReady to ServerReady and later to GameReady. When build index 2 loads,
 * OnLevelWasLoaded uses that state to either start or fully restart play. Each Go* method first
 * calls maintain, which records the level being left and keeps registered objects alive, then
 * LoadScene waits for the loading animation's duration before loading. A stack of open dialogs
 * lets the topmost one be closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameDirector : TASingleton<GameDirector>
{
	/// <summary>
	/// Static, so the lifecycle state is shared by every instance and is not lost when Awake
	/// destroys a duplicate; most transitions also copy it into GameSettings.TheGameState.
	/// </summary>
	protected static GameState curstate = GameState.GameNotReady;
	/// <summary>
	/// Set by the first instance to run Awake; any later instance finds it true and destroys its
	/// own GameObject, so only the first one persists across scene loads.
	/// </summary>
	protected static bool created = false;
	
	public delegate void OnGameRestartBroadcastHandler();
	public static event OnGameRestartBroadcastHandler On_GameRestartBroadcast;
	public delegate void OnGameRestartToHomeBroadcastHandler();
	public static event OnGameRestartToHomeBroadcastHandler On_GameRestartToHome;
	public delegate void OnDialogClosedHandler(GUIDialog dialog);
	/// <summary>
	/// Raised by DialogClosed for every non-null dialog, whether or not that dialog was on top of
	/// the stack.
	/// </summary>
	public static event OnDialogClosedHandler On_DialogClosed;
	
	/// <summary>
	/// Replaced on each LoadScene call (null when no parameters are given) and cleared by GoBack,
	/// so the newly loaded scene can read what the caller passed through GetSceneParameter.
	/// </summary>
	private Hashtable sceneParameters;
	
	private const string STORE_ENTERING_REASON_KEY = "StoreEnteringReason";
	
	private GameObject loadingAnimation;
	
	/// <summary>
	/// The most recently opened dialog is on top; DialogOpened pushes, DialogClosed pops only when
	/// the closing dialog is on top, and every level load clears the stack.
	/// </summary>
	private Stack<GUIDialog> openDialogs = new Stack<GUIDialog>();
	private ApplicationContext applicationContext = new ApplicationContext();
	public bool sparkleReady = true; // disabled for now
		
	// Return all objects that should not be destroy while loading new scene		
	private ArrayList goListDonotDestory;
		
	// Track current game scene
	private GameScene currentGameScene;
	
	// Gameobjects which should not be destory
	private ArrayList goNotDestoryNames;
	// Flag: Is System ready to launch a new game session
	public bool systemReady;
	// Flag: Is all initial tasks ready to be validated
	public bool taskReady;
	
	/// <summary>
	/// Lives on the persistent instance, so FirstGameInSession is reported once per app run rather
	/// than once per scene.
	/// </summary>
	private bool firstGameInSessionPlayed;
	
	public bool poolsReady;
	
	void Awake()
	{
		if(!created)
		{
			DontDestroyOnLoad(gameObject);
			created = true;
			
			// Startup analytics and the debug info load run only on the surviving instance, so
			// they happen once per app run.
			Analytics.AppStart();
			TASingleton<DebugManager>.Instance.LoadDebugInfo();
			
			// The director's own name is the first entry; init copies this list into
			// goListDonotDestory, so the list must be filled before init runs.
			goNotDestoryNames = new ArrayList();
			goNotDestoryNames.Add("GameDirector");
			
			curstate = GameState.GameNotReady;
			currentGameScene = GameScene.MainMenu;
			
			firstGameInSessionPlayed = false;
			
			init();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public ApplicationContext ApplicationContext
	{
		get {
			return applicationContext;	
		}
	}

	public void DialogOpened(GUIDialog dialog)
	{
		if(dialog != null)
		{
			openDialogs.Push(dialog);
		}
	}
	
	public void DialogClosed(GUIDialog dialog)
	{
		// Pops only when the closing dialog is on top; a dialog closed out of order stays in the
		// stack until the next level load clears it.
		if(openDialogs.Count > 0 && openDialogs.Peek() == dialog)
		{
			openDialogs.Pop();
		}
		
		if(dialog != null && On_DialogClosed!=null)
		{
			On_DialogClosed(dialog);
		}
	}

	public void CloseOpenDialog()
	{
		if (IsDialogOpen())
		{
			// Only the most recent dialog is asked to close; dialogs below it are not touched.
			openDialogs.Peek().CloseDialog(true);
		}
	}
	
	public bool IsDialogOpen()
	{
		return openDialogs.Count > 0;
	}
	
	void Start()
	{
		// Time.time at the first Start is the seconds since the app started, reported as the
		// startup duration.
		Analytics.StartupDuration(Time.time);
		
		TASingleton<NetworkInterface>.Instance.SetServerMode();
	}
	
	// for faking asynchronous load animation / loading
	public float ShowLoadingAnimation(bool animate, bool showIcon, string message = "Please wait...")
	{
		// The animation object is created once from the LoadingAnimation resource and reused on
		// later calls; the value AnimateStart returns is the delay in seconds that LoadScene and
		// GoBack wait before loading.
		if (loadingAnimation == null)
		{
			loadingAnimation = Utility.NewInstance((GameObject)Resources.Load("LoadingAnimation"), Vector3.zero);
			loadingAnimation.SetActive(true);
		}

		return loadingAnimation.GetComponent<LoadingAnimation>().AnimateStart();
	}
	
	public void HideLoadingAnimation()
	{
		if (loadingAnimation != null)
		{
			// Does nothing if no animation was ever shown; OnLevelWasLoaded calls this after every
			// scene load.
			StartCoroutine(loadingAnimation.GetComponent<LoadingAnimation>().UnLoadAnimate());
		}
	}
	
	/// <summary>
	/// Adds the name to both lists, but only goListDonotDestory is read by maintain, which looks
	/// the object up by this name before each scene change; init must have run in Awake so that
	/// list exists.
	/// </summary>
	public void register(string name)
	{
		goNotDestoryNames.Add(name);
		goListDonotDestory.Add(name);
	}
	
	public GameState getGameState()
	{
		return curstate;
	}
	
	public bool IsNotReady()
	{
		return curstate == GameState.GameNotReady;
	}
		
	public GameScene getGameScene()
	{
		return currentGameScene;
	}
	
	/// <summary>
	/// Full restart: the task monitor and the restart hooks of GameManager and NetworkInterface run
	/// first. The state is then set to GameReady so On_StartSoloHost takes its last branch and runs
	/// no hooks a second time. Trace: GameOver, then GameRestart, then GameReady, then GameStarted.
	/// </summary>
	public void On_GameRestart()
	{
		curstate = GameState.GameRestart;
		TASingleton<GameSettings>.Instance.TheGameState = curstate;	
		TASingleton<GameTaskMonitor>.Instance.Reset();
		currentGameScene = GameScene.Game;
		
		TASingleton<GameManager>.Instance.RunAfterRestartGameScene();
		TASingleton<NetworkInterface>.Instance.RunAfterRestartGameScene();
		curstate = GameState.GameReady;
		On_StartSoloHost();
	}
	
	/// <summary>
	/// When not already ServerReady, this resets the site cache, navigator, server proxy, network
	/// and world controller and leaves the state at GameRestart. A ServerReady state is kept, so
	/// the next load of the game scene still takes the first-start path.
	/// </summary>
	public void On_GameHome()
	{
		if(curstate != GameState.ServerReady)
		{
			curstate = GameState.GameRestart;
			
			TASingleton<GameSettings>.Instance.TheGameState = curstate;	
			TASingleton<SiteCacheManager>.Instance.Reset();
			TASingleton<Navigator>.Instance.RunAfterRestartGameScene();
			TASingleton<GameServerProxy>.Instance.RunAfterRestartGameScene();
			TASingleton<NetworkInterface>.Instance.RunAfterRestartGameScene();
			TASingleton<GameWorldController>.Instance.RunAfterRestartGameScene();
		}
		TASingleton<GameTaskMonitor>.Instance.Reset();
		currentGameScene = GameScene.MainMenu;
	}
	
	/// <summary>
	/// Only the local state changes; GameSettings.TheGameState is not updated here.
	/// </summary>
	public void On_ConnectionLost()
	{
		curstate = GameState.GameNotReady;
	}
		
	public void On_GameReady()
	{
		Analytics.GameStart();
		// An attempt count of 0 marks the first try at the current stage for analytics.
		if(TASingleton<LevelManager>.Instance.AttemptsInCurrentStage == 0)
			Analytics.GameStartFirstAttempt();
				
		if(!firstGameInSessionPlayed)
		{
			Analytics.FirstGameInSession();
			firstGameInSessionPlayed = true;	
		}
		
		curstate = GameState.GameReady;
		TASingleton<GameSettings>.Instance.TheGameState = curstate;
		
		// A positive debug value overrides the physics step; 0 or below leaves Time.fixedDeltaTime
		// unchanged.
		if (TASingleton<DebugManager>.Instance.fixedDeltaTime > 0f)
			Time.fixedDeltaTime = TASingleton<DebugManager>.Instance.fixedDeltaTime;
	}
	
	public bool IsInGame()
	{
		return currentGameScene == GameScene.Game;
	}
	
	/// <summary>
	/// Every branch ends in GameStarted with the game scene current; the state only decides which
	/// setup runs. ServerReady is a first start, so the host starts and GameManager runs its full
	/// Init4GameScene, while GameRestart reruns the restart hooks instead.
	/// </summary>
	public void On_StartSoloHost()
	{
		if(curstate == GameState.ServerReady)
		{
			curstate = GameState.GameStarted;
			currentGameScene = GameScene.Game;
			
			TASingleton<NetworkInterface>.Instance.HostTA();
			TASingleton<GameManager>.Instance.Init4GameScene();
		}
		else if (curstate == GameState.GameRestart)
		{
			curstate = GameState.GameStarted;
			currentGameScene = GameScene.Game;
			TASingleton<GameManager>.Instance.RunAfterRestartGameScene();
			TASingleton<NetworkInterface>.Instance.RunAfterRestartGameScene();
			
		}
		else
		{
			// Any other state, including GameReady as set by On_GameRestart, only updates the
			// state and scene.
			curstate = GameState.GameStarted;
			currentGameScene = GameScene.Game;
		}
		
		TASingleton<GameSettings>.Instance.TheGameState = curstate;
	}
		
	/// <summary>
	/// With the state at GameOver, the next load of level 2 goes through On_GameRestart rather than
	/// a plain start.
	/// </summary>
	public void On_GameOver()
	{
		curstate = GameState.GameOver;
		TASingleton<GameSettings>.Instance.TheGameState = curstate;
		
		currentGameScene = GameScene.GameOver;

	}
	
	/// <summary>
	/// Leaves the same state and scene as On_GameOver.
	/// </summary>
	public void On_TaskComplete()
	{
		curstate = GameState.GameOver;
		currentGameScene = GameScene.GameOver;
		
		TASingleton<GameSettings>.Instance.TheGameState = curstate;
	}
	
	/// <summary>
	/// The parameters are stored before the load coroutine starts, so they are in place when the
	/// new scene reads them; the load waits for the loading animation's returned duration.
	/// </summary>
	private void LoadScene(string sceneName, Hashtable sceneParameters = null)
	{
		this.sceneParameters = sceneParameters;
		Analytics.LoadedScene(sceneName);
		
		StartCoroutine(InternalLoad(sceneName,	ShowLoadingAnimation(false, false, string.Empty)));
	}

	public object GetSceneParameter(string name)
	{
		object retVal = null;

		// Returns null both when no parameters were passed and when the key is absent.
		if(sceneParameters != null && sceneParameters.ContainsKey(name))
		{
			retVal = sceneParameters[name];
		}

		return retVal;
	}

	/// <summary>
	/// Both overloads wait the given number of seconds before loading, one by scene name and one by
	/// build index.
	/// </summary>
	private IEnumerator InternalLoad(string sceneName, float wait)
	{
		yield return new WaitForSeconds(wait);
		Application.LoadLevel(sceneName);
	}
	
	private IEnumerator InternalLoad(int level, float wait)
	{
		yield return new WaitForSeconds(wait);
		Application.LoadLevel(level);
	}

	/// <summary>
	/// maintain runs before LoadScene so the level being left is recorded; On_GameHome runs at
	/// once, before the delayed load takes place.
	/// </summary>
	public void GoHome()
	{
		maintain();
		LoadScene("MainMenu", null);
		
		On_GameHome();
	}
	
	public void GoGameScene()
	{
		maintain();
		LoadScene("GameScene", null);
	}
	
	/// <summary>
	/// The GameOver state is set right away, while the scene load itself waits for the loading
	/// animation.
	/// </summary>
	public void GoGameOverFailed()
	{
		TASingleton<SoundManager>.Instance.StopInGameMusic();
		maintain();
		LoadScene("GameOver", null);
		On_GameOver();
	}
	
	public void GoGameOverFinished()
	{
		TASingleton<SoundManager>.Instance.StopInGameMusic();
		maintain();
		LoadScene("GameOver", null);
		On_TaskComplete();
	}
	
	public void GoLobbyFromGame()
	{
		TASingleton<SoundManager>.Instance.StopInGameMusic();
		TASingleton<SoundManager>.instance.PlayThemeSound();
		maintain();
		LoadScene("LobbyScene", null);
		// Setting GameOver here means a later return to the game scene takes the full restart path
		// in OnLevelWasLoaded.
		On_GameOver();
	}
	
	public void GoSettings()
	{
		maintain();
		LoadScene("SettingsScene", null);
	}
	
	public void GoStats()
	{
		maintain();
		LoadScene("StatsScene", null);
	}
	
	public void GoBonusScene()
	{
		maintain();
		LoadScene("BonusScene", null);
	}

	public void GoBonusSceneGold()
	{
		maintain();
		LoadScene("BonusScene", SceneParams.Create("BonusSceneWheelType",SceneParams.BonusSceneWheelTypeValues.Gold));
	}

	public void GoLobby()
	{
		if (Utility.IsEmptyString(TASingleton<GameSettings>.Instance.CarModel) || Utility.IsEmptyString(TASingleton<GameSettings>.Instance.CarMaterial))
		{
			// user could somehow navigate to lobby without having a car chosen
			// this could happen for example after first day achievment reward is given
			// to fix this, simply redirect user to selection view
			GoCarSelection();
		}
		else
		{
			maintain();
			LoadScene("LobbyScene", null);
		}
	}
	
	public void GoStore(string reason)
	{
		// The reason goes into the application context, which lives on this persistent object, so
		// the store scene can read it back with GetStoreLastEnteringReason after the load.
		SetStoreLastEnteringReason(reason);

		maintain();
		LoadScene("StoreScene", null);
	}
	
	public string GetStoreLastEnteringReason()
	{
		// Gives null when nothing was stored or the stored value is not a string.
		return applicationContext.GetVariable(STORE_ENTERING_REASON_KEY) as string;
	}
	
	public void SetStoreLastEnteringReason(string reason)
	{
		applicationContext.SetVariable(STORE_ENTERING_REASON_KEY, reason);
	}
	
	public void GoSiteSelection()
	{
		maintain();
		LoadScene("SiteScene", null);
	}
	
	// Show new car selection screen.
	public void GoCarSelection()
	{
		maintain();
		LoadScene("CarSelectionScene", null);
	}
	
	public void GoJoinTA()
	{
		maintain();
		LoadScene("TAMenu", null);
	}
	
	public bool IsLastSceneGameScene()
	{
		// 2 is the same build index that OnLevelWasLoaded treats as the game scene; the stored
		// value is written by maintain.
		return PlayerPrefs.GetInt("LastLevelLoaded") == 2;
	}
	
	public void GoBack()
	{
		// Read before maintain, because maintain overwrites LastLevelLoaded with the current
		// level. Example: at level 4 after coming from level 2, this reads 2, maintain stores 4,
		// and level 2 is loaded.
		int level = PlayerPrefs.GetInt("LastLevelLoaded");
		
		maintain();
		StartCoroutine(InternalLoad(level, ShowLoadingAnimation(false, false, string.Empty)));
		// Cleared right after starting the load, so the earlier scene is entered with no
		// parameters.
		sceneParameters = null;
	}
	
	/// <summary>
	/// Reset sets GameNotReady and clears systemReady; the state is then forced straight to
	/// ServerReady without waiting for On_SystemReady and On_InitTaskReady.
	/// </summary>
	public void SettingChanged()
	{
		TASingleton<PlayerController>.Instance.debugMM = "Debug ";
		Reset();
		curstate = GameState.ServerReady;
		TASingleton<NetworkInterface>.Instance.SetServerMode();
	}
	
	void OnApplicationFocus(bool focusStatus)
	{
		// During a running game, losing focus pauses through the gesture manager, but only while
		// time is not already stopped, and regaining focus does nothing here. Elsewhere the time
		// scale follows focus: 1 on gain, 0 on loss.
		if(IsInGame() && TASingleton<GestureManager>.Instance.IsInGame())
		{
			if(!focusStatus && Time.timeScale>0)
				TASingleton<GestureManager>.Instance.DoPause();
		}
		else
		{
			Time.timeScale = (focusStatus ? 1 : 0);
		}
	}
	
	// Maintain a list, and disable all gameobjects that exist in the list
	public void maintain()
	{
		// Application.loadedLevel is the build index of the scene being left; GoBack and
		// IsLastSceneGameScene read it later.
		PlayerPrefs.SetInt("LastLevelLoaded", Application.loadedLevel);
		
		foreach (string goName in goListDonotDestory)
		{
			GameObject go = GameObject.Find(goName);
			// Names whose object is not present in the current scene are skipped.
			if (go != null)
			{
				DontDestroyOnLoad(go);
			}
		}
	}
	
	// Called when config
	public void configure(ArrayList _goNameList)
	{
		// Replaces the whole list that maintain walks; later register and registerDoNotDestroy
		// calls add to whatever list was set here.
		goListDonotDestory = _goNameList;
	}
	
	// Called when register DonoDestroy
	public void registerDoNotDestroy(string _goDonotDestory)
	{
		goListDonotDestory.Add(_goDonotDestory);
	}
	
	private void init()
	{
		// A copy is made so that later additions to goListDonotDestory leave goNotDestoryNames
		// unchanged.
		ArrayList listgo = new ArrayList();
		foreach (string gostring in goNotDestoryNames)
		{
			listgo.Add(gostring);
		}
		configure(listgo);
	}
	
	private void OnLevelWasLoaded(int level)
	{
		// Clearing on every load keeps dialogs from the scene just left from counting in
		// IsDialogOpen or being targeted by CloseOpenDialog.
		openDialogs.Clear();
		HideLoadingAnimation();
		
		// Any other level only clears dialogs and hides the loading animation.
		if(level == 2)
		{
			// In the game scene, GameNotReady and an ended game (GameOver) trigger a full restart,
			// while ServerReady and GameRestart start play; other states leave the game alone.
			switch(curstate)
			{
			case GameState.GameNotReady:
			case GameState.GameOver:
				On_GameRestart();
				break;
			case GameState.ServerReady:
			case GameState.GameRestart:
				On_StartSoloHost();
				break;
			}
		}
	}
	
	public void Reset()
	{
		curstate = GameState.GameNotReady;
		TASingleton<GameSettings>.Instance.TheGameState = curstate;
		systemReady = false;
		// Reset clears systemReady but leaves taskReady as it is, so if the task flag was already
		// set, one On_SystemReady is then enough to reach ServerReady.
		sparkleReady = true;
	}
	
	/// <summary>
	/// Each readiness handler sets its own flag and then checks the other, so whichever arrives
	/// second moves GameNotReady to ServerReady. Example: On_InitTaskReady first leaves the state
	/// alone because systemReady is false; On_SystemReady then finds taskReady true and promotes.
	/// Other states are never changed here.
	/// </summary>
	public void On_SystemReady()
	{
		systemReady = true;
		if(curstate == GameState.GameNotReady && taskReady && sparkleReady)
		{
			curstate = GameState.ServerReady;
			TASingleton<GameSettings>.Instance.TheGameState = curstate;
		}
	}
	
	public void On_InitTaskReady()
	{
		taskReady = true;
		if(curstate == GameState.GameNotReady && systemReady && sparkleReady)
		{
			curstate = GameState.ServerReady;
			TASingleton<GameSettings>.Instance.TheGameState = curstate;
		}
	}
	
	public void On_SparkleDone()
	{
	}
	
	private void On_PoolsReady()
	{
		poolsReady = true;
	}
	
	/// <summary>
	/// The handlers subscribe to static events, so they are added on enable and removed on both
	/// disable and destroy. A new delegate instance still removes the handler, since delegates
	/// compare by target and method, and removing an absent handler is a no-op.
	/// </summary>
	private void OnEnable()
	{
		GameOverHandler.On_GameRestart += new GameOverHandler.OnGameRestartHandler(On_GameRestart);
		NetworkInterface.On_SystemReady += new NetworkInterface.OnSystemReadyHandler(On_SystemReady);
		GameWorldController.On_GameReady += new GameWorldController.OnGameReadyHandler(On_GameReady);
		GameTaskMonitor.On_InitTaskReady += new GameTaskMonitor.OnInitTaskReadyHandler(On_InitTaskReady);
		Sparkle.On_SparkleDone += new Sparkle.OnSparkleDoneHandler(On_SparkleDone);
		GameWorldController.On_PoolsReady += new GameWorldController.OnPoolsReadyHandler(On_PoolsReady);
	}
	
	private void OnDisable()
	{
		GameOverHandler.On_GameRestart -= new GameOverHandler.OnGameRestartHandler(On_GameRestart);
		NetworkInterface.On_SystemReady -= new NetworkInterface.OnSystemReadyHandler(On_SystemReady);
		GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler(On_GameReady);
		GameTaskMonitor.On_InitTaskReady -= new GameTaskMonitor.OnInitTaskReadyHandler(On_InitTaskReady);
		Sparkle.On_SparkleDone -= new Sparkle.OnSparkleDoneHandler(On_SparkleDone);
		GameWorldController.On_PoolsReady -= new GameWorldController.OnPoolsReadyHandler(On_PoolsReady);
	}
	
	private void OnDestroy()
	{
		GameOverHandler.On_GameRestart -= new GameOverHandler.OnGameRestartHandler(On_GameRestart);
		NetworkInterface.On_SystemReady -= new NetworkInterface.OnSystemReadyHandler(On_SystemReady);
		GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler(On_GameReady);
		GameTaskMonitor.On_InitTaskReady -= new GameTaskMonitor.OnInitTaskReadyHandler(On_InitTaskReady);
		Sparkle.On_SparkleDone -= new Sparkle.OnSparkleDoneHandler(On_SparkleDone);
		GameWorldController.On_PoolsReady -= new GameWorldController.OnPoolsReadyHandler(On_PoolsReady);
	}
}
