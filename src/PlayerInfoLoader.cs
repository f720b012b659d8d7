/*
 * Ties the player profile to game lifecycle events, and each handler works through the global
 * singletons. When the system is ready, the profile is loaded once, or marked ready without
 * reading a file when static profile data is on. When a game stops, the stage attempt count and
 * analytics are updated and the profile is saved. When the game quits, the profile is saved
 * without counting an attempt. The handlers are subscribed in OnEnable and removed in both
 * OnDisable and OnDestroy.
 */
using UnityEngine;

public class PlayerInfoLoader : MonoBehaviour {

    public static string genericlog3 = string.Empty;
    public bool displayonscreen = false;
    public static bool logger = false;
    public static string genericlog2 = string.Empty;
    public static string loggername = string.Empty;
    public static string genericlog1 = string.Empty;

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }

    public void On_SystemReady ()
    {
        // IsProfileExits is only true after SetProfileReady, so later system-ready events do
        // nothing; if a load finds fewer than seven containers, it stays false and the next event
        // retries.
        if (!TASingleton<PlayerController>.Instance.IsProfileExits()) 
        {
            if(!TASingleton<GameSettings>.Instance.StaticProfileData)
            {
                TASingleton<PlayerController>.Instance.LoadMyProfile();
				TASingleton<BonusManager>.Instance.CheckDailyBonusEligibility();
            } else {
                // SetProfileReady raises the load-complete event and readies the store, with no
                // profile file read.
                TASingleton<PlayerController>.Instance.SetProfileReady();
            }
        }
    }

    void HandleGameOver()
    {
        TASingleton<InventoryManager>.Instance.UpdateUsageFromWeaponManager();
        // The attempt is counted before the completion check, so two failures and then a success
        // report 3 attempts.
        TASingleton<LevelManager>.Instance.AttemptsInCurrentStage = TASingleton<LevelManager>.Instance.AttemptsInCurrentStage + 1;
        if (TASingleton<GameTaskMonitor>.Instance.GetTaskCompleteState())
        {
            Analytics.StageAttemptsUntilCompleted(TASingleton<LevelManager>.Instance.AttemptsInCurrentStage);
            TASingleton<LevelManager>.Instance.AttemptsInCurrentStage = 0;
        }
        else
        {
            Analytics.StageAttemptsStillFailing(TASingleton<LevelManager>.Instance.AttemptsInCurrentStage);
            TASingleton<BonusManager>.Instance.CheckConsistencyAwardEligibility();
        }
        // SaveMyProfile writes nothing until the profile has been marked ready.
        TASingleton<PlayerController>.Instance.SaveMyProfile();
    }

    private void On_GameReady ()
    {
    }

    public void On_GameStop ()
    {       
        HandleGameOver();
    }

    public void On_GameQuit() 
    {
        TASingleton<InventoryManager>.Instance.UpdateUsageFromWeaponManager();
        TASingleton<PlayerController>.Instance.SaveMyProfile();
    }

    
    void OnEnable()
    {
        GameWorldController.On_GameReady += new GameWorldController.OnGameReadyHandler(On_GameReady);
        GameManager.On_GameStop += new GameManager.OnGameStopHandler(On_GameStop);
        GameManager.On_GameQuit += new GameManager.OnGameQuitHandler(On_GameQuit);
        NetworkInterface.On_SystemReady += new NetworkInterface.OnSystemReadyHandler(On_SystemReady);
    }
    
    void OnDisable()
    {
        GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler(On_GameReady);
        GameManager.On_GameStop -= new GameManager.OnGameStopHandler(On_GameStop);
        GameManager.On_GameQuit -= new GameManager.OnGameQuitHandler(On_GameQuit);
        NetworkInterface.On_SystemReady -= new NetworkInterface.OnSystemReadyHandler(On_SystemReady);
    }

    void OnDestroy()
    {
        GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler(On_GameReady);
        GameManager.On_GameStop -= new GameManager.OnGameStopHandler(On_GameStop);
        GameManager.On_GameQuit -= new GameManager.OnGameQuitHandler(On_GameQuit);
        NetworkInterface.On_SystemReady -= new NetworkInterface.OnSystemReadyHandler(On_SystemReady);
    }
}
