/*
 * Persistent singleton that sequences waves within a stage: it picks the next wave from
 * supportedWaves, prepares it, starts it three seconds later, wraps it up on a timer or on
 * request, then launches the next wave or completes the stage. Control runs through Invoke:
 * On_GameReady schedules LaunchNextWave, LaunchWave schedules StartCurrentWave and, for timed
 * waves, WrapUpCurrentWave, which reschedules itself each second until the wave and its remaining
 * enemies allow closure. nextWaveIndex falls back to defaultWaveIndex after every launch, so
 * SwitchWaveType affects only the next wave. On_GameStop cancels pending calls and drops the
 * current wave.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveManager : TASingleton<WaveManager> {
    /// <summary>
    /// Static so it outlives instances: the first WaveManager survives scene loads and any later
    /// copy destroys itself in Awake.
    /// </summary>
    public static bool created = false;

    public int                          defaultWaveIndex;
    public List<Wave>                   supportedWaves;
    /// <summary>
    /// Level starts at 1, array starts at 0, so an array element is "- 1" its corresponding level
    /// </summary>
    public BossWaveConfig[]             wavesPerLevel; 

    int                                 currentWaveNumber = 0;
    WaveStatus                          status = new WaveStatus();
    Wave                                currentWave = null;
    /// <summary>
    /// Index into supportedWaves for the next launch; reset to defaultWaveIndex by each launch.
    /// </summary>
    int                                 nextWaveIndex;
    /// <summary>
    /// Set at launch from whether the car has reached its destination; when true, wrap-up completes
    /// the stage instead of launching another wave.
    /// </summary>
    bool                                isFinalWave;
    /// <summary>
    /// When true, wrap-up removes still-active enemies instead of waiting for them to clear.
    /// </summary>
    bool                                forceWaveClosure;
    /// <summary>
    /// True from a successful launch until the first wrap-up pass; only then may the wave itself
    /// postpone wrap-up.
    /// </summary>
    bool                                isWaveActive;
    float                               waveStartTime;

    public GameObject                   endOfStageExplosionEffect;
    
    public delegate void OnWaveCompletedHandler(int wave, string waveName);
	public static event OnWaveCompletedHandler On_WaveCompleted;	

	public delegate void OnWaveStartedHandler(int wave, string waveName);
	public static event OnWaveStartedHandler On_WaveStarted;

	public delegate void OnStageCompletedHandler();
	public static event OnStageCompletedHandler On_StageCompleted;

    public Wave CurrentWave {
        get {
            return currentWave;
        }
        set {
            currentWave = value;
        }
    }

    void Awake () {
		if(!created){
			DontDestroyOnLoad(this.gameObject);
			created = true;
		} else {
			Destroy(this.gameObject);
		}
	}
    
    public void Init4GameScene() {
        Reset();
    }

    public void RunAfterRestartGameScene() {
        Reset();
    }

    public bool CurrentWaveSupportsShield() {
        return currentWave != null && currentWave.SupportsShield();
    }

    public void ApplyCurrentWaveCameraPosition() {
        if (currentWave != null) {
            currentWave.ApplyDefaultCameraPosition();
        }
    }

    void Reset() {
        currentWaveNumber = 0;
        isFinalWave = false;
        isWaveActive = false;
        // Starts forced, so a wrap-up before any wave has set its own rule does not wait on
        // enemies.
        forceWaveClosure = true;
        status = WaveStatus.BEFORE_WAVE;
        nextWaveIndex = defaultWaveIndex;

        // Car speed returns to the level's base speed on every reset.
        TASingleton<GameSettings>.Instance.CarSpeedKPH = TASingleton<LevelManager>.Instance.GetBaseCarSpeed();

        foreach (Wave wave in supportedWaves) {
            wave.InitializeForStage();
        }
    }

    public void SwitchWaveType(System.Type waveType, bool immediate) {
        // Matches the exact runtime type, so a subclass of waveType does not match; with no match
        // FindIndex gives -1.
        nextWaveIndex    = supportedWaves.FindIndex(wave => wave.GetType() == waveType);

        if (immediate) {
            // Clears pending launches and timed wrap-ups so the switch does not fire twice.
            CancelInvoke();
            if (currentWave != null) {
                forceWaveClosure = true;
                WrapUpCurrentWave();
            } else {
                LaunchNextWave();
            }
        }
    }

    public void ForceLevelCompletion() {
        CancelInvoke();
        if (currentWave != null) {
            forceWaveClosure = true;
            // Marking the wave final makes wrap-up end the stage rather than start another wave.
            isFinalWave = true;
            WrapUpCurrentWave();
        }
    }

    /// <summary>
    /// Cycles to the wave after the current one: with three waves and the current at index 2, index
    /// 3 wraps to 0; with no current wave it picks defaultWaveIndex + 1.
    /// </summary>
    public void SwitchWaveType(bool immediate) {
        if (currentWave == null) {
            nextWaveIndex    = defaultWaveIndex + 1;
        } else {
            int index    = supportedWaves.FindIndex(wave => wave.GetType() == currentWave.GetType());
            
            if (index < 0) {
                nextWaveIndex    = defaultWaveIndex;
            } else {
                nextWaveIndex    = index + 1;
            }
        }

        if (nextWaveIndex >= supportedWaves.Count) {
            nextWaveIndex    = 0;
        }

        if (immediate) {
            CancelInvoke();
            if (currentWave != null) {
                forceWaveClosure = true;
                WrapUpCurrentWave();
            } else {
                LaunchNextWave();
            }
        }
    }

    public int CurrentWaveNumber {
        get {
            return currentWaveNumber;
        }
    }

    public WaveStatus Status {
        get {
            return status;
        }
    }

    public void LaunchNextWave() {
        // The wave number rises even if the launch fails.
        currentWaveNumber++;
        if (LaunchWave()) {
            isWaveActive    = true;
            if (currentWave.IsTimeLimited()) {
                float waveDuration = DebugManager.GetPositiveFloat(TASingleton<DebugManager>.Instance.waveLength, currentWave.waveDuration);
                // Only time-limited waves end on their own; others wait for a switch or a forced
                // completion.
                Invoke("WrapUpCurrentWave", waveDuration);
            }
        } else {
            isWaveActive    = false;
        }
    }

    bool LaunchWave() {
        int waveCount    = TASingleton<GameTaskMonitor>.Instance.GetNumberOfWavesInCurrentTask();
        Wave newWave    = supportedWaves.Get(nextWaveIndex);
        // Resetting here makes any earlier SwitchWaveType choice apply to this launch only.
        nextWaveIndex    = defaultWaveIndex;

        TASingleton<GUIProxy>.Instance.waveLabel.text    = string.Empty;

        // wavesPerLevel is indexed by level − 1, so level 1 uses element 0.
        if (newWave is BossWave) {
            (newWave as BossWave).WaveConfig    = wavesPerLevel[TASingleton<LevelManager>.Instance.GetCurrentLevel() - 1];
        }

        if (newWave.CanBeLaunchedNow()) {
            isFinalWave                    = TASingleton<GameStaticConfigurator>.Instance.GetCar().GetComponent<Car>().IsDestinationReached;
            // Each wave decides whether its wrap-up may wait on remaining enemies.
            forceWaveClosure               = newWave.ForceCompletionWhenTimeEnds();
            currentWave                    = newWave;
            if (currentWave.HasIntroMessage()) {
                TASingleton<GUIProxy>.Instance.taskProgress.GetComponent<TaskProgress>().ShowCurrentTask();
            }
            currentWave.PrepareWave();
            
            AudioClip waveMusic = currentWave.GetBackgroundMusic();
            if (waveMusic != null) {
                TASingleton<SoundManager>.Instance.PlayInGameMusic(waveMusic);
            } else {
                TASingleton<SoundManager>.Instance.StopInGameMusic();
            }
            // Preparation happens now and spawning begins 3 seconds later in StartCurrentWave.
            Invoke("StartCurrentWave", 3);

            // Listeners hear of the wave at preparation time, before StartWave runs.
            On_WaveStarted( currentWaveNumber, currentWave.name );

            return true;
        }
        // A wave that cannot launch ends the stage through ForceLevelCompletion, which acts only
        // if a previous wave is still current.
        ForceLevelCompletion();
        return false;
    }
    
    void StartCurrentWave() {
        waveStartTime    = Time.time;
        currentWave.StartWave();
    }

    public float WaveStartTime {
        get {
            return waveStartTime;
        }
    }

    public float TimeSinceWaveStart {
        get {
            // Before the first wave starts waveStartTime is 0, so this equals Time.time.
            return (Time.time - WaveStartTime);
        }
    }

    void UpdateTaskPopupImages() {
        int index = 0;
        foreach (Moveable moveable in TASingleton<GeneralCarSpawner>.Instance.spawnableCars) {
            index++;
            UISprite sprite            = GetTaskPopupSpriteForEnemy(index);
            sprite.spriteName          = moveable.name;
            sprite.gameObject.SetActive(true);
        }
        
        // Hides the unused slots up to Image4: two spawnable cars fill Image1 and Image2, then
        // Image3 and Image4 are hidden.
        for (int index2 = index + 1; index2 <= 4; index2++) {
            UISprite sprite            = GetTaskPopupSpriteForEnemy(index2);
            sprite.gameObject.SetActive(false);
        }
    }

    UISprite GetTaskPopupSpriteForEnemy(int index) {
        return TASingleton<GUIProxy>.Instance.taskPopup.FindChild("Image" + index).GetComponent<UISprite>();
    }

    bool IsEnemyActive(GameObject enemy) {
        if (enemy == null) {
            return false;
        }

        if (enemy.GetComponent<Thrower>() != null) {
            Thrower thrower        = enemy.GetComponent<Thrower>();
            // A thrower counts as active while throwing and for 2 seconds after its throw.
            bool    returnValue    = thrower.IsInThrowingProcess() || (thrower.HasThrown && ((Time.time - thrower.ThrowingTime) < 2));
            return returnValue;
        }

        return Utility.IsVisibleFromMainCamera(enemy, 0.05f);
    }

    void WrapUpCurrentWave() {
        // An active wave may postpone its own wrap-up; the check repeats each second until it
        // agrees.
        if (isWaveActive && !currentWave.CanWrapUpWave()) {
            Invoke("WrapUpCurrentWave", 1f);
            return;
        }

        // On an enemy-wait retry this runs again, so WrapUpWave must tolerate repeated calls.
        currentWave.WrapUpWave();
        
        isWaveActive    = false;
        
        // Requires a scene object named ENEMIES; its active children are the enemies checked here.
        GameObject enemyRoot    = GameObject.Find("ENEMIES");
        int childCount    = enemyRoot.transform.childCount;
        GameObject child;
        bool waitUntilEnemiesCleared = false;
        for (int index = 0; index < childCount; index++) {
            child    = enemyRoot.transform.GetChild(index).gameObject;
            if (child.activeInHierarchy) {
                bool isEnemyActive = IsEnemyActive(child);
                // Unless closure is forced, an active enemy delays completion; inactive ones are
                // removed straight away.
                if (!forceWaveClosure && isEnemyActive) {
                    waitUntilEnemiesCleared = true;
                } else {
                    KillEnemy(child, isEnemyActive);
                }
            }
        }

        if (waitUntilEnemiesCleared) {
            Invoke("WrapUpCurrentWave", 1f);
            return;
        }

        currentWave.WaveCompleted();

        // The final wave ends the stage and does not raise On_WaveCompleted.
        if (isFinalWave) {
            CompleteStage();
            return;
        }
        
        // The next wave is scheduled a second out, before listeners hear this one completed.
        Invoke("LaunchNextWave", 1);

		On_WaveCompleted( currentWaveNumber, currentWave.name );
    }

    void CompleteStage() {
        // The stage's calculated level is saved as the last completed stage before listeners are
        // told.
        TASingleton<GameSettings>.Instance.LastCompletedStage    = TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel();
        TASingleton<GameSettings>.Instance.Save();

        On_StageCompleted();
    }
    
    void KillEnemy(GameObject enemy, bool includeVisualEffect) {
        // Only active Moveables explode with the end-of-stage effect; others return to the pool if
        // poolable or are destroyed.
        if (includeVisualEffect && enemy.GetComponent<Moveable>() != null) {
            enemy.GetComponent<Moveable>().Explode(true, enemy.GetComponent<Moveable>().GetVisualPosition(), true, endOfStageExplosionEffect);
        } else if (enemy.GetComponent<Poolable>() != null) {
            GameServerProxy.getPoolManager().returnGameObject(enemy);
        } else {
            Destroy(enemy);
        }
    }
    
    /// <summary>
    /// Reaching the destination switches at once to StopAttackWave, but only while a wave is
    /// running.
    /// </summary>
    void On_DestinationReached() {
        if (currentWave != null) {
            System.Type waveType = typeof(StopAttackWave);
            SwitchWaveType(waveType, true);
        }
    }

	void Start () {
	}
	
	void Update () {
	}

    void On_GameReady() {
        // The first wave launches 3 seconds after the game is ready.
        Invoke("LaunchNextWave", 3);
    }

    public void On_GameStop() {
        CancelInvoke("StartCurrentWave");
        CancelInvoke("LaunchNextWave");
        CancelInvoke("WrapUpCurrentWave");

        if (currentWave != null) {
            currentWave.WrapUpWave();
            // The current wave is wrapped up and reports analytics before being dropped, so
            // nothing refers to it after the stop.
            currentWave.ReportAnalytics();
            currentWave    = null;
        }
    }

    void OnEnable() {
        GameWorldController.On_GameReady            += On_GameReady;
        GameManager.On_GameStop                     += On_GameStop;
        Car.On_DestinationReached                   += On_DestinationReached;
    }

    void OnDisable() {
        GameWorldController.On_GameReady            -= On_GameReady;
        GameManager.On_GameStop                     -= On_GameStop;
        Car.On_DestinationReached                   -= On_DestinationReached;
    }

    /// <summary>
    /// Repeats the unsubscription from OnDisable; removing a handler that is not subscribed has no
    /// effect on a C# event.
    /// </summary>
    void OnDestroy() {
        GameWorldController.On_GameReady            -= On_GameReady;
        GameManager.On_GameStop                     -= On_GameStop;
        Car.On_DestinationReached                   -= On_DestinationReached;
    }
}
