/*
 * Singleton that survives scene loads and grants bonuses by adding messages to MessageManager. It
 * also reads MessageManager's history to decide eligibility. The daily streak is kept in the
 * reason text of the coin bonus message, as "daily" followed by the streak length.
 */
using UnityEngine;
using System;

public class BonusManager : TASingleton<BonusManager>
{
	private const string DAILY_BONUS_REASON = "daily";
	
	public int[] dailyBonusPerDay;
	
	/// <summary>
	/// Static, so the first instance ever created is kept and every later copy destroys itself in
	/// Awake.
	/// </summary>
	private static bool created = false;
	
	void Awake() {
		if (!created) {
			DontDestroyOnLoad(this.gameObject);
			created = true;
		} else {
			Destroy(this.gameObject);
		}
	}
	
	public void CheckDailyBonusEligibility()
	{
		if (!WasDailyBonusAwardedTodayOrLater())
		{
			GiveDailyBonus();
		}
	}
	
	/// <summary>
	/// Pays only when all three hold: at least 5 attempts in the stage, level 20 or lower, and
	/// under 600 coins including goods. The payout is min(1000, 250 + 250 × multiplier). A
	/// multiplier of 1 pays 500, and 3 or more pays 1000.
	/// </summary>
	public void CheckConsistencyAwardEligibility()
	{
		if (LevelManager.Instance.AttemptsInCurrentStage >= 5 && LevelManager.Instance.GetCurrentCalculatedLevel() <= 20 && BalanceManager.Instance.CalculateCoinBalanceIncludingGoods() < 600)
		{
			int coinsPayout = Mathf.Min(1000, 250 + 250 * LevelManager.Instance.GetCoinsAwardMultiplier());
			
			MessageManager.Instance.AddNewCoinBonusMessage(coinsPayout, "consistency",
				"messages_consistency", new string[]{ coinsPayout.ToString() });
		}
	}
	
	public bool WasLeaderBonusAwardedToday()
	{
		return MessageManager.Instance.FindFirstMessage( m => m.GetType() == typeof(BonusWheelUserMessage) && m.time.Date == DateTime.Today ) != null;
	}
	
	public bool WasDailyBonusAwardedTodayOrLater()
	{
		return MessageManager.Instance.FindFirstMessage(
			m => m.GetType() == typeof(CoinBonusUserMessage) && m.time.Date >= DateTime.Today) != null;
	}

	private void GiveLeaderboardBonusAward(int myPosition)
	{
		MessageManager.Instance.AddNewBonusWheelMessage("messages_global_leaderboard",
			new string[]{myPosition.ToString()});
	}
	
	/// <summary>
	/// Continues the streak only if yesterday's daily message exists; otherwise it restarts at day
	/// 1. With 7 entries and yesterday's reason "daily3", the streak becomes 4 and pays
	/// dailyBonusPerDay[3] × multiplier with message 2. Once the streak reaches the array length,
	/// it stays there and uses message 3.
	/// </summary>
	private void GiveDailyBonus()
	{
		DateTime now = DateTime.Today;
		DateTime yesterday = now.AddDays(-1);
		
		CoinBonusUserMessage bestMsg = MessageManager.Instance.FindFirstMessage(
			m => m is CoinBonusUserMessage && (m as CoinBonusUserMessage).reason != null &&
			(m as CoinBonusUserMessage).reason.StartsWith(DAILY_BONUS_REASON) && m.time.Date == yesterday) as CoinBonusUserMessage;
		
		int daysDeservingOfBonus;
		if (bestMsg != null)
		{
			string prevReason = bestMsg.reason;
			// Parses the number after the prefix, so "daily12" gives 12.
			int previousPrize = int.Parse(prevReason.Substring(DAILY_BONUS_REASON.Length));

			daysDeservingOfBonus = Mathf.Min(previousPrize + 1, dailyBonusPerDay.Length);
		}
		else
		{
			daysDeservingOfBonus = 1;
		}
		
		int bonusCoins = dailyBonusPerDay[daysDeservingOfBonus - 1] * LevelManager.Instance.GetCoinsAwardMultiplier();
		string bonusMessage;
		string[] messageParams;
		string reason = DAILY_BONUS_REASON + daysDeservingOfBonus;
		
		if (daysDeservingOfBonus == 1)
		{
			bonusMessage = "messages_daily_bonus_msg_1";
			messageParams = new string[] {bonusCoins.ToString()};
		}
		else if (daysDeservingOfBonus < dailyBonusPerDay.Length)
		{
			bonusMessage = "messages_daily_bonus_msg_2";
			messageParams = new string[] {bonusCoins.ToString(), daysDeservingOfBonus.ToString()};
		}
		else
		{
			bonusMessage = "messages_daily_bonus_msg_3";
			messageParams = new string[] {bonusCoins.ToString(), daysDeservingOfBonus.ToString()};
		}
		
		MessageManager.Instance.AddNewCoinBonusMessage(bonusCoins, reason, bonusMessage, messageParams);

	}
	
	private void On_LeaderboardLoaded (Leaderboard leaderboard)
	{
	}

	private void OnEnable() 
	{
		LeaderboardManager.On_LeaderboardLoaded += On_LeaderboardLoaded;
	}

	private void OnDisable() 
	{
		// Both OnDisable and OnDestroy unsubscribe. Removing a handler that is not attached does
		// nothing in C#.
		LeaderboardManager.On_LeaderboardLoaded -= On_LeaderboardLoaded;
	}

	private void OnDestroy() {
		LeaderboardManager.On_LeaderboardLoaded -= On_LeaderboardLoaded;
	}
	
}
