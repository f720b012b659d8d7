/*
 * Accumulates one game's score, enemy kills, combos and distance, and turns them, together with
 * the task outcome and remaining health, into experience points. Counters change only until
 * GameManager stops the game, which sets the gameover flag. Scene init and restart zero the
 * counters and raise a score change event. The multiplier is stored for others to read and is set
 * by LevelManager to the current level.
 */
using UnityEngine;

public class ScoreManager : TASingleton<ScoreManager>
{
    public static bool created = false;
    private int totalScore;
    private int multiplier;
    private int enemiesKilled;
    private float distanceInMeters;
    private int combos;
    private bool scoreDisplayedToUser;

    /// <summary>
    /// Set by On_GameStop; while it is true, score, kill and combo updates are ignored.
    /// </summary>
    protected bool gameover;

    private void Awake()
    {
        if(!created)
        {
            // this is the first instance - make it persist
            DontDestroyOnLoad(this.gameObject);            
            totalScore = 0;
            enemiesKilled = 0;
            combos = 0;
            distanceInMeters = 0f;
            created = true;
            gameover = false;
        } 
        else 
        {
            // Destroy any other instance - this only happends while debugging since we
            // Designer to start at another scene then the first..
            GameObject.Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
    }

    public void Init4GameScene()
    {
        totalScore = 0;
        enemiesKilled = 0;
        combos = 0;
        distanceInMeters = 0f;
        scoreDisplayedToUser = false;

        RaiseEvent();
    }

    public void RaiseScore(int amount)
    {
        if(gameover == false)
        {
            totalScore += amount;
            RaiseEvent();
        }
    }

    /**
     * Called when an enemy is killed, update internal state
     * (can also be called manually from debug menu)
     */
    public void EnemyKilled(Enemy enemy)
    {
        if(gameover == false)
        {
            enemiesKilled++;
        }
    }

    public void ComboGained()
    {
        if(gameover == false)
        {
            combos++;
        }
    }

    public int GetScore()
    {
        return totalScore;
    }

    public bool WasScoreDisplayedToUser()
    {
        return scoreDisplayedToUser;
    }

    public void ScoreDisplayedToUser()
    {
        scoreDisplayedToUser = true;
    }

    public int GetTotalXP()
    {
        // Zero for a cancelled task. Otherwise, with a completed task, 7 kills, 1500 metres,
        // health 23 and 2 combos, the total is 100 + 4 + 5 + 3 + 2 = 114.
        return (TASingleton<GameTaskMonitor>.Instance.GetTaskCancelledState()) ? 0 : GetStageSuccessXP() + GetEnemiesXP() + GetDistanceXP() + GetHealthXP() + GetCombosXP();
    }

    public int GetTotalEnemiesKilled()
    {
        return enemiesKilled;
    }

    public int GetTotalCombosGained()
    {
        return combos;
    }

    public float GetTotalDistanceInMeters()
    {
        return distanceInMeters;
    }

    public void SetMultiplier(int multiplier)
    {
        this.multiplier = multiplier;
    }

    public int GetMultiplier()
    {
        return multiplier;
    }

    public int GetStageSuccessXP()
    {
        // Worth a flat 100, but only when GameTaskMonitor reports the task complete.
        return (TASingleton<GameTaskMonitor>.Instance.GetTaskCompleteState()) ? 100 : 0;
    }

    public int GetEnemiesXP()
    {           
        return Mathf.CeilToInt(0.5f * GetTotalEnemiesKilled());
    }

    public int GetDistanceXP()
    {
        return Mathf.CeilToInt(0.003f * GetTotalDistanceInMeters());
    }

    public int GetHealthXP()
    {
        // Reads HealthManager's current rounded-up health, so a refill on restart changes the
        // result.
        return Mathf.CeilToInt(0.1f * TASingleton<HealthManager>.Instance.GetHealth());
    }

    public int GetCombosXP()
    {
        return GetTotalCombosGained();
    }

    public void RunAfterRestartGameScene()
    {
        totalScore = 0;
        enemiesKilled = 0;
        combos = 0;
        distanceInMeters = 0f;
        gameover = false;
        scoreDisplayedToUser = false;

        RaiseEvent();
   }

    public void RaiseEvent()
    {
        TASingleton<StateChangeEventManager>.Instance.RaiseEvent(StateChangeType.ScoreChange);
    }

    public void On_GameStop()
    {
        gameover = true;
    }

    public void On_PostDistance(float distance)
    {
        // Overwrites rather than adds: each post replaces the distance, scaled by 1000, so 1.5
        // becomes 1500.
        distanceInMeters = distance * 1000.0f;
    }

    void OnEnable()
    {
        GameManager.On_GameStop += new GameManager.OnGameStopHandler(On_GameStop);
        Navigator.On_PostDistance += new Navigator.OnPostDistanceHandler(On_PostDistance);
    }

    void OnDisable()
    {
        // A new delegate for the same instance and method compares equal, so this removes the
        // handler added in OnEnable. Removing an absent handler does nothing, so the repeat in
        // OnDestroy is harmless.
        GameManager.On_GameStop -= new GameManager.OnGameStopHandler(On_GameStop);
        Navigator.On_PostDistance -= new Navigator.OnPostDistanceHandler(On_PostDistance);
    }

    void OnDestroy()
    {
        GameManager.On_GameStop -= new GameManager.OnGameStopHandler(On_GameStop);
        Navigator.On_PostDistance -= new Navigator.OnPostDistanceHandler(On_PostDistance);
    }
}
