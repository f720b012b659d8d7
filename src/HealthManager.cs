/*
 * Tracks the player's health as a float with a per-game maximum, caps damage per calculated level
 * and raises a state change event after changes. Init and restart refill health from
 * baseInitialHealth plus the upgrade add-on. While a game runs, reaching zero either posts
 * On_OutOfHealth once, when GameSettings reports game over, or refills health otherwise.
 */
using UnityEngine;

public class HealthManager : TASingleton<HealthManager>
{
	protected float totalHealth;
	public int baseInitialHealth;
	
	private int initialHealth;
	private int maxHealth;
	
	private bool inGame;
	
	private bool outOfHealthPosted;
	
	protected static bool created = false;
	public delegate void OutOfHealthHandler();
    public static event OutOfHealthHandler On_OutOfHealth;

    void Awake()
    {
		if (!created) {
			created = true;
		} else {
			Destroy(gameObject);
		}
    }
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// The per-hit cap grows with the calculated level: 1, 3, 5, 8 and 12 for levels one to five,
	/// and no cap after that. At level 3 a hit of 7 removes 5; at level 6 it removes all 7.
	/// </summary>
	public void LowerHealth(float amount) {
		if (TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel() == 1) {
			totalHealth -= Mathf.Min(1, amount);
		} else if (TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel() == 2) {
			totalHealth -= Mathf.Min(3, amount);
		} else if (TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel() == 3) {
			totalHealth -= Mathf.Min(5, amount);
		} else if (TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel() == 4) {
			totalHealth -= Mathf.Min(8, amount);
		} else if (TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel() == 5) {
			totalHealth -= Mathf.Min(12, amount);
		} else {
			totalHealth -= amount;
		}
		
		if (totalHealth < 0) {
			totalHealth = 0;
		}
		checkOutOfHealth();
		
		RaiseEvent();
	}
	
	public void RaiseHealth(int amount) {
		totalHealth += amount;
		if (totalHealth > maxHealth) {
			// maxHealth follows health upward, rounded up, so GetHealthFloat stays at or below 1
			// after healing past the old maximum.
			maxHealth = GetHealth();
		}
		
		RaiseEvent();
	}
	
	public bool IsAlive() {
		return totalHealth > 0;
	}
	
	public int GetHealth() {
		return Mathf.CeilToInt(totalHealth);
	}
	
	public float GetHealthFloat() {
		return totalHealth / maxHealth;
	}
	
	public void Reset() {
		FillUpHealth();
	}
	
	public void FillUpHealth(bool postEvent = false) {
		initialHealth = baseInitialHealth + TASingleton<UpgradeManager>.Instance.GetInitialHealthAddOn();
		maxHealth = initialHealth; 
		totalHealth = initialHealth;
		// Cleared here so the next run can post On_OutOfHealth again.
		outOfHealthPosted = false;
		
		if (postEvent) {
			RaiseEvent();
		}
	}
	
	public void SetLevel(int level) {
		// Overwrites health directly, with no clamping, no out-of-health check and no state change
		// event.
		totalHealth = level;
	}
		
	void checkOutOfHealth() {
		if (inGame && totalHealth <= 0) {
			// Posts at most once per fill. Once the event has been posted under game over, further
			// hits change nothing; without game over, health snaps back to initialHealth.
			if (!outOfHealthPosted && TASingleton<GameSettings>.Instance.IsGameOver()) {
				outOfHealthPosted = true;
				On_OutOfHealth();
			} else if (!TASingleton<GameSettings>.Instance.IsGameOver()) {
				totalHealth = initialHealth;
			}
		}
	}
	
	public void Init4GameScene() {
		Reset();
	}
	
	public void RunAfterRestartGameScene() {
		Reset();
	}
	
	public void RaiseEvent() {
		TASingleton<StateChangeEventManager>.Instance.RaiseEvent(StateChangeType.HealthChange);
	}
	
	void On_GameReady()
	{
		inGame = true;
	}
	
	public void On_GameStop()
	{
		inGame = false;
	}

	void OnEnable()
	{
		GameWorldController.On_GameReady += On_GameReady;
		GameManager.On_GameStop += On_GameStop;
	}
		
	void OnDisable()
	{
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
	}
	
	void OnDestroy()
	{
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
	}

}
