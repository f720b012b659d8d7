/*
 * Keeps the player's running totals (coins, gems, score, distance, enemies killed, purchased coins
 * and gems, real money spent) in one Balance object that lives across scene loads. Getters read
 * it, and the setters and Inc and Reduce methods change it and then raise the static
 * OnBalanceChanged action. When a game stops or quits, HandleGameOver adds the finished run's
 * figures from the collectable and score singletons, may promote the rank, and reports run and
 * stage figures to Analytics. FlushToFileAsString writes the totals as text. The Balance object is
 * created only in Awake of the first instance, so every other member relies on that having run.
 */
using System;
using System.IO;
using UnityEngine;

public class BalanceManager :
		TASingleton<BalanceManager>
{
    Balance balance;

    /// <summary>
    /// Starts as an empty delegate so every method can invoke it without a null check; listeners
    /// should add with += rather than assign, or they replace the other handlers.
    /// </summary>
    public static System.Action OnBalanceChanged = () => { }; 

    /// <summary>
    /// Static, so it is shared by every BalanceManager component; the first Awake sets it and later
    /// copies see it already true.
    /// </summary>
    protected static bool  created = false;

    void Awake ()
    {
		// The first instance survives scene loads and owns the Balance; any later copy destroys
		// its own GameObject, and its balance field stays unset.
		if (!created) {
			// Prevent this singleton from getting destroyed when new scenes are loaded!
            DontDestroyOnLoad(this.gameObject);
            created = true;
            balance = new Balance();
        } else {
            Destroy(this.gameObject);
        }        
    }

    // Use this for initialization
    void Start ()
    {
        // Fixed profile values are applied only when GameSettings asks for static profile data.
        if(TASingleton<GameSettings>.Instance.StaticProfileData){
            Load();
        }
	}
	
	// Update is called once per frame
	void Update ()
    {

    }


    /* Getter and setter methods */

    public int GetFunds (InventoryItemCurrency currency)
    {
       // Any currency other than Gems is treated as coins.
       if( currency == InventoryItemCurrency.Gems) 
            return GetGems();
        else
            return GetCoins(); 
    }    
    public int GetCoins()
    {
        return balance.Coins;
    }

    public int GetPurchasedCoins ()
    {
        return balance.PurchasedCoins;
    }

    public int GetPurchasedGems ()
    {
        return balance.PurchasedGems;
    }

    public float GetRealMoneySpent ()
    {
        return balance.RealMoneySpent;
    }

    public int GetGems ()
    {
        return balance.Gems;
    }

    public int GetScore ()
    {
        return balance.Score;
    }

    public int GetEnemiesKilled ()
    {
        return balance.EnemiesKilled;
    }

    public int GetDistance ()
    {
        return balance.Distance;
    }

    public void IncScore (int _amount)
    {
        balance.Score += _amount;
        BalanceManager.OnBalanceChanged();
    }

    /// <summary>
    /// Setters overwrite without range checks and then notify listeners, so a UI bound to
    /// OnBalanceChanged updates right away.
    /// </summary>
    public void SetCoins(int _coins)
    {
        balance.Coins = _coins;
        BalanceManager.OnBalanceChanged();
    }

    public void SetPurchasedCoins (int _purchasedCoins)
    {
        balance.PurchasedCoins = _purchasedCoins;
        BalanceManager.OnBalanceChanged();
    }

    public void SetRealMoneySpent (float realMoneySpent)
    {
        balance.RealMoneySpent = realMoneySpent;
        BalanceManager.OnBalanceChanged();
    }

    public void SetPurchasedGems (int _purchasedGems)
    {
        balance.PurchasedGems = _purchasedGems;
        BalanceManager.OnBalanceChanged();
    }

    public void SetGems(int _gems)
    {
        balance.Gems = _gems;
        BalanceManager.OnBalanceChanged();
    }

    public void SetScore(int _score)
    {
        balance.Score = _score;
        BalanceManager.OnBalanceChanged();
    }

    public void SetDistance (int _distance)
    {
        balance.Distance = _distance;
        BalanceManager.OnBalanceChanged();
    }

    public void SetEnemiesKilled (int _enemiesKilled)
    {
        balance.EnemiesKilled = _enemiesKilled;
        BalanceManager.OnBalanceChanged();
    }

    /// <summary>
    /// Unlike ReduceGems this does not clamp, so coins can go negative: 50 coins reduced by 80
    /// leaves -30.
    /// </summary>
    public void ReduceCoins(int _amount)
    {
        balance.Coins -= _amount;
        BalanceManager.OnBalanceChanged();
    }

    public void ReduceGems(int _amount)
    {
        balance.Gems -= _amount;
        if(balance.Gems < 0){
            // Gems never stay below zero: 20 gems reduced by 35 gives -15, clamped to 0.
            balance.Gems = 0;
        }
        BalanceManager.OnBalanceChanged();
    }
    /// <summary>
    /// Routes to ReduceGems only for Gems; every other currency reduces coins, without a floor.
    /// </summary>
    public void ReduceFunds (int _amount,InventoryItemCurrency currency)
    {
       if( currency == InventoryItemCurrency.Gems) 
            ReduceGems(_amount);
        else
            ReduceCoins(_amount); 

    }    

    public void IncCoins(int _amount)
    {
        balance.Coins += _amount;
        BalanceManager.OnBalanceChanged();

    }

    public void IncPurchasedCoins(int _amount)
    {
        balance.PurchasedCoins += _amount;
        BalanceManager.OnBalanceChanged();
    }

    public void IncPurchasedGems(int _amount)
    {
        balance.PurchasedGems += _amount;
        BalanceManager.OnBalanceChanged();
    }

    public void IncRealMoneySpent(float _amount)
    {
        balance.RealMoneySpent += _amount;
        BalanceManager.OnBalanceChanged();
    }

    public void IncGems(int _amount)
    {
        balance.Gems += _amount;
        BalanceManager.OnBalanceChanged();
    }

    // Load from file
    protected void Load (){
        // The flag is checked again here; only coins, gems and score are set, and the other fields
        // keep whatever they held.
        if(TASingleton<GameSettings>.Instance.StaticProfileData){	
            balance.Coins = 1200;
            balance.Gems = 150;
            balance.Score = 1203400;

            BalanceManager.OnBalanceChanged();
        }
    }

    public override string ToString ()
    {
        string str = "Score:" + balance.Score + " Coins: " + balance.Coins + " Distance: " +
            balance.Distance + " Enemies " + balance.EnemiesKilled;
        return str;
    }

    /// <summary>
    /// Adds the finished run to the lifetime totals and then sends analytics. Both On_GameStop and
    /// On_GameQuit call it, so if both fire for one run its figures are added twice.
    /// </summary>
    void HandleGameOver()
    {
        balance.Coins += TASingleton<CollectableManager>.Instance.getTotalCoins();    
        balance.Gems += TASingleton<CollectableManager>.Instance.getTotalDiamonds();
        // The cast drops the fraction of the distance: 152.9 metres adds 152.
        balance.Distance += (int)TASingleton<ScoreManager>.Instance.GetTotalDistanceInMeters();
        balance.EnemiesKilled += TASingleton<ScoreManager>.Instance.GetTotalEnemiesKilled();

        // calculate Score
        int totalXP = TASingleton<ScoreManager>.Instance.GetTotalXP();
        balance.Score += totalXP;

        // Check for level up
        int xpNextLevel = TASingleton<RankManager>.Instance.GetXPForRank(TASingleton<RankManager>.Instance.GetNextRank());
        // Compares the lifetime score with the XP needed for the next rank; Promote is called at
        // most once per game over, even if the new score passes more than one threshold.
        if (balance.Score >= xpNextLevel)
        {
            TASingleton<RankManager>.Instance.Promote();
        }

        // Listeners are notified once, after all the run's figures have been added.
        BalanceManager.OnBalanceChanged();

        Analytics.GameXP(TASingleton<ScoreManager>.Instance.GetTotalXP());    
        // Run distance for analytics comes from CollectableManager, while the stored distance
        // above came from ScoreManager.
        Analytics.GameDistance(TASingleton<CollectableManager>.Instance.getTotalDistance());    
        Analytics.GameCoins(TASingleton<CollectableManager>.Instance.getTotalCoins());    
        Analytics.GameEnemiesKilled(TASingleton<ScoreManager>.Instance.GetTotalEnemiesKilled());
        Analytics.GameHealth(TASingleton<HealthManager>.Instance.GetHealth());
        Analytics.TotalXP(balance.Score);    
        Analytics.TotalCoins(balance.Coins);    

        // Coins collected in this run minus coins spent on weapons in this stage: 300 collected
        // and 120 spent gives 180; it is negative when spending is larger.
        int profit = TASingleton<CollectableManager>.Instance.getTotalCoins() -
            TASingleton<WeaponManager>.Instance.GetCoinsSpentOnWeaponsInCurrentStage();
        int specialAttacksUsed = TASingleton<WeaponManager>.Instance.GetSpecialAttacksUsedInCurrentStage();

        if (TASingleton<GameTaskMonitor>.Instance.GetTaskCompleteState())
        {
            Analytics.StageProfitOnSuccess(profit);
            Analytics.SpecialAttacksUsedOnSuccess(specialAttacksUsed);
            // Reported only when no Upgrade item has usage above zero.
            if (!TASingleton<InventoryManager>.Instance.IsAnyUpgradePurchased())
            {
                Analytics.StageCompletedWithoutUpgrades(TASingleton<GameSettings>.Instance.LastCompletedStage);
            }
        }
        else
        {
            Analytics.StageProfitOnFailure(profit);
            Analytics.SpecialAttacksUsedOnFailure(specialAttacksUsed);
        }
    }
    
    /// <summary>
    /// Writes a "#Balance#" header line, then one ":key=value:" line for each field, in a fixed
    /// order.
    /// </summary>
    public void FlushToFileAsString (TextWriter output)
    {
        // Save current balance data in the file
        output.Write("#Balance#");
        output.WriteLine();
        
        output.Write(":");
        output.Write("coins");
        output.Write("=");
        output.Write(balance.Coins);
        output.Write(":");
        output.WriteLine();
        
        output.Write(":");
        output.Write("gems");
        output.Write("=");
        output.Write(balance.Gems);
        output.Write(":");
        output.WriteLine();
        
        output.Write(":");
        output.Write("score");
        output.Write("=");
        output.Write(balance.Score);
        output.Write(":");
        output.WriteLine();

        output.Write(":");
        output.Write("distance");
        output.Write("=");
        output.Write(balance.Distance);
        output.Write(":");
        output.WriteLine();

        output.Write(":");
        output.Write("enemies_killed");
        output.Write("=");
        output.Write(balance.EnemiesKilled);
        output.Write(":");
        output.WriteLine();
        
        output.Write(":");
        output.Write("purchased_coins");
        output.Write("=");
        output.Write(balance.PurchasedCoins);
        output.Write(":");
        output.WriteLine();
        
        output.Write(":");
        output.Write("purchased_gems");
        output.Write("=");
        output.Write(balance.PurchasedGems);
        output.Write(":");
        output.WriteLine();

        output.Write(":");
        output.Write("real_money_spent");
        output.Write("=");
        // Two decimal places, so 3.5 becomes "3.50"; the decimal separator follows the current
        // culture.
        output.Write(balance.RealMoneySpent.ToString("f2"));
        output.Write(":");
        output.WriteLine();
    }

    /// <summary>
    /// Values the player's wealth in coins: current coins, plus usage times price for each weapon
    /// item, plus the coins in coin-bonus messages not yet accepted. For example, 500 coins, one
    /// weapon with usage 3 and price 40, and one pending 100-coin message give 720.
    /// </summary>
    public int CalculateCoinBalanceIncludingGoods()
    {
        // This local shadows the balance field and holds only the running coin sum.
        int balance = GetCoins();

        var weapons = TASingleton<InventoryManager>.Instance.FindItemsByType(InventoryItemType.Weapon);
        foreach (var weapon in weapons)
        {
            balance += weapon.GetUsageAsInt() * weapon.GetPrice();
        }

        // Count messages that will grant coins on acceptance
        var messages = TASingleton<MessageManager>.Instance.FindAllMessages((m) => { return m is CoinBonusUserMessage && !m.isActionExecuted; });
        foreach (var message in messages)
        {
            balance += (message as CoinBonusUserMessage).coins;
        }

        return balance;
    }

    #region GameTaskMonitor

    /// <summary>
    /// Subscribed in OnEnable but empty, so task events do not change the balance.
    /// </summary>
    public void On_TaskComplete(int taskid)
    {
    }
    public void On_TaskFailed (int taskid)
    {
    }
    public void On_TaskCanceled (int taskid)
    {
    }	
    
    #endregion

    #region GameManager

    private void On_GameReady ()
    {

    }
    /// <summary>
    /// Game stop and game quit both fold the run into the totals.
    /// </summary>
    public void On_GameStop ()
    {
        HandleGameOver();
    }

    public void On_GameQuit ()
    {
        HandleGameOver();
    }
    #endregion

     #region UNITY MONOBEHAVIOR METHODS

    /// <summary>
    /// Handlers added here are removed in both OnDisable and OnDestroy; removing a handler that is
    /// not attached leaves the event unchanged, so the second removal has no effect.
    /// </summary>
    void OnEnable ()
    {
        GameWorldController.On_GameReady += On_GameReady;
        GameManager.On_GameStop += On_GameStop;
        GameManager.On_GameQuit += On_GameQuit;
        GameTaskMonitor.On_TaskComplete += On_TaskComplete;
        GameTaskMonitor.On_TaskFailed += On_TaskFailed;
        GameTaskMonitor.On_TaskCanceled += On_TaskCanceled;
    }

    void OnDisable ()
    {
        GameWorldController.On_GameReady -= On_GameReady;
        GameManager.On_GameStop -= On_GameStop;
        GameManager.On_GameQuit -= On_GameQuit;
        GameTaskMonitor.On_TaskComplete -= On_TaskComplete;
        GameTaskMonitor.On_TaskFailed -= On_TaskFailed;
        GameTaskMonitor.On_TaskCanceled -= On_TaskCanceled;
    }

    void OnDestroy ()
    {
        GameWorldController.On_GameReady -= On_GameReady;
        GameManager.On_GameStop -= On_GameStop;
        GameManager.On_GameQuit -= On_GameQuit;
        GameTaskMonitor.On_TaskComplete -= On_TaskComplete;
        GameTaskMonitor.On_TaskFailed -= On_TaskFailed;
        GameTaskMonitor.On_TaskCanceled -= On_TaskCanceled;
    }
    #endregion
}
