/*
 * Runs a weekly friends contest whose end time comes from FacebookManager and is converted to the
 * local realtime clock. The next goal is the first one above the highest leaderboard score. When a
 * game stops, its XP is held as unsubmittedScore and the leaderboard is reloaded, refreshing
 * contest info first if needed. The XP is then added to the player's leaderboard score, checked
 * against the next goal and pushed back, and a timeout event fires if it never lands.
 * nextGoalIndex holds either a goal index or a negative sentinel, filled lazily once a leaderboard
 * exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class Prize
{
	public string prizeName;
	public Texture2D icon;
	public PrizeItem[] items;
}

[Serializable]
public class PrizeItem
{
	public string itemName;
	public int amount;
	/// <summary>
	/// A type name that GetPrizeProvider resolves with Type.GetType; the type needs a parameterless
	/// constructor.
	/// </summary>
	public string provider; 
}

[Serializable]
public class ContestGoal
{
	public int targetScore;
	public Prize prize;
}

public class InventoryPrizeProvider : PrizeProvider 
{
	#region PrizeProvider implementation
	/// <summary>
	/// Adds the prize amount to the usage count of the inventory item found by itemName.
	/// </summary>
	public void GivePrize(PrizeItem prizeItem)
	{
		InventoryItem inventoryItem = TASingleton<InventoryManager>.Instance.FindItemByName(prizeItem.itemName);
		TASingleton<InventoryManager>.Instance.IncUsage(inventoryItem.GetId(), prizeItem.amount);
	}
	
	public string GetSpriteName(PrizeItem prizeItem)
	{
		InventoryItem inventoryItem = TASingleton<InventoryManager>.Instance.FindItemByName(prizeItem.itemName);
		return inventoryItem.GetButtonImage();
	}
	#endregion
}

public class ContestManager : TASingleton<ContestManager>
{
	/// <summary>
	/// Starts as an empty delegate, so invoking it with no subscribers does not throw.
	/// </summary>
	public static Action OnSubmitScoreTimeout = delegate{ };
	
	public static readonly DayOfWeek CONTEST_END_DAY = DayOfWeek.Sunday;
	public static readonly TimeSpan CONTEST_END_TIME_OF_DAY = new TimeSpan(11, 13, 0);
	
	/// <summary>
	/// Negative values stored in nextGoalIndex; NextGoal maps any of them to null.
	/// </summary>
	public const int ALL_GOALS_ACHIEVED = -1;
	public const int GOAL_INACTIVE = -2;
	public const int GOAL_NOT_INITIALIZED = -3;
	
	private int myLastKnownScore = -1;	// score can never be negative, so negative-one mean that it was not initialized yet
	/// <summary>
	/// Last game's XP not yet added to the leaderboard; a nonzero value when the timeout check runs
	/// means the submit did not complete.
	/// </summary>
	private int unsubmittedScore = 0;
	private DateTime contestEndTime;
	/// <summary>
	/// The contest end on the Time.realtimeSinceStartup clock; the 0 set in Start leaves no contest
	/// active until a refresh sets it.
	/// </summary>
	private float contestEndRealTimeSinceStartup;
	private int contestId;
	private Dictionary <string, PrizeProvider> prizeProviders = new Dictionary<string, PrizeProvider>();

	private int nextGoalIndex;
	public ContestGoal[] goals;
	private bool initialized;
	
	// Persistency
	private static bool created = false;

	// Use this for initialization
	void Awake ()
	{
		if(!created)
		{
			DontDestroyOnLoad(transform.gameObject);
			created = true;
			initialized = false;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void RefreshContestInfo(Action callback)
	{
		StartCoroutine(DoRefreshContestInfo(callback));
	}

	/// <summary>
	/// True only after a contest refresh has finished and a leaderboard is loaded; it also resolves
	/// nextGoalIndex lazily.
	/// </summary>
	public bool CheckInitialized()
	{
		bool ret = false;
		
        Leaderboard leaderboard = TASingleton<LeaderboardManager>.Instance.GetLeaderboard();
		if (initialized && leaderboard != null)
		{
			if (nextGoalIndex == GOAL_NOT_INITIALIZED)
			{
				UpdateNextGoal(leaderboard);
			}

			ret = (nextGoalIndex != GOAL_NOT_INITIALIZED);
		}
		
		return ret;
	}

	/// <summary>
	/// Compares by reference and returns -1 when the goal is not in goals.
	/// </summary>
	public int FindGoalIndex(ContestGoal goal)
	{
		int index = 0;
		foreach(ContestGoal currGoal in goals)
		{
			if (currGoal == goal) return index;
			index++;
		}
		
		return -1;
	}

	private IEnumerator DoRefreshContestInfo(Action callback)
	{
		if (TASingleton<FacebookManager>.Instance.IsLoggedIn())
		{
			TASingleton<FacebookManager>.Instance.GetWeeklyContestEndTime(delegate(DateTime endTime){
				contestEndTime = endTime;
				
				DateTime serverTime = TASingleton<FacebookManager>.Instance.CurrentServerTime;
				// For example, server time 10:00 and end 12:00 give 7200 seconds, so at
				// realtimeSinceStartup 50 the local end becomes 7250.
				float contestRemainingSecondsFromNow = (float)(contestEndTime - serverTime).TotalSeconds;
				contestEndRealTimeSinceStartup = Time.realtimeSinceStartup + contestRemainingSecondsFromNow;

				// Both branches mark the manager initialized and run the callback. Only the
				// inactive branch sets GOAL_INACTIVE, leaving an active contest's goal to be
				// resolved from the leaderboard.
				if (IsContestActive())
				{
					initialized = true;
					if (callback != null) callback();
				}
				else
				{
					initialized = true;
					nextGoalIndex = GOAL_INACTIVE;	// no active contest
					if (callback != null) callback();
				}
			});
        }
        else
        {
            initialized = true;
            nextGoalIndex = GOAL_INACTIVE;   // no active contest
            if (callback != null) callback();
        }
		yield return null;
	}

	// Use this for initialization
	void Start ()
	{
		contestEndRealTimeSinceStartup = 0f;
		nextGoalIndex = GOAL_NOT_INITIALIZED;
	}
	
	public DateTime ContestEndTime
	{
		get
		{
			return contestEndTime;
		}
	}
	
	public float ContestEndRealTimeSinceStartup
	{
		get
		{
			return contestEndRealTimeSinceStartup;
		}
	}
	
	public int ContestId
	{
		get
		{
			return contestId;
		}
	}
	
	public int NextGoalIndex
	{
		get
		{
			// Reading this property can compute the goal as a side effect once a leaderboard
			// exists.
			if (nextGoalIndex == GOAL_NOT_INITIALIZED && TASingleton<LeaderboardManager>.Instance.GetLeaderboard() != null)
			{
				UpdateNextGoal(TASingleton<LeaderboardManager>.Instance.GetLeaderboard());
			}
			
			return nextGoalIndex;
		}
	}
	
	public ContestGoal NextGoal
	{
		get
		{
			return (NextGoalIndex < 0 ? null : goals[NextGoalIndex]);
		}
	}
	
	public bool IsContestActive()
	{
		// Requires a login, a local clock before the end, and more than one leaderboard entry.
		return (TASingleton<FacebookManager>.Instance.IsLoggedIn() && 
                Time.realtimeSinceStartup < contestEndRealTimeSinceStartup &&
                HasPlayingFriends());
	}
	
	public bool HasPlayingFriends ()
	{
		Leaderboard leaderboard = TASingleton<LeaderboardManager>.Instance.GetLeaderboard();
		return (TASingleton<FacebookManager>.Instance.IsLoggedIn() && 
			leaderboard != null && 
			leaderboard.ScoreLeaders != null &&
			leaderboard.ScoreLeaders.Count > 1);
	}
	
	public TimeSpan GetContestRemainingTime()
	{
		return contestEndTime - TASingleton<FacebookManager>.Instance.CurrentServerTime;
	}
	
	public int GetNextGoalIndexForScore(int currScore)
	{
		int nextGoalIndex = ALL_GOALS_ACHIEVED;
		int index = 0;
		foreach (ContestGoal goal in goals)
		{
			// Picks the first goal in array order whose target is strictly above the score. With
			// targets 100, 500 and 1000, a score of 500 gives 2 and 1200 gives ALL_GOALS_ACHIEVED.
			if (goal.targetScore > currScore)
			{
				nextGoalIndex = index;
				break;
			}
			index++;
		}
		
		return nextGoalIndex;
	}

	public int GetGoalCount()
	{
		return goals.Length;
	}

	public ContestGoal GetGoal(int index)
	{
		return goals[index];
	}

	/// <summary>
	/// Awards at most the one current goal per call, even if the score passes several; analytics
	/// receives its one-based number.
	/// </summary>
	private void CheckGoals(int myScore)
	{
		ContestGoal nextGoal = NextGoal;
		if (nextGoal != null && myScore >= nextGoal.targetScore)
		{
			GivePrize(nextGoal);
			Analytics.ContestGoalAchieved(NextGoalIndex+1);
			NotifyAchievement(nextGoal);
		}
	}
	
	private void NotifyAchievement(ContestGoal goal)
	{
		TASingleton<MessageManager>.Instance.AddNewGoalAchievedNotification(goal);
	}

	private void GivePrize(ContestGoal goal)
	{
		foreach (PrizeItem prizeItem in goal.prize.items)
		{
			GetPrizeProvider(prizeItem).GivePrize(prizeItem);
		}
		TASingleton<PlayerController>.Instance.SaveMyProfile();
	}

	public PrizeProvider GetPrizeProvider(PrizeItem item)
	{
		string providerName = item.provider;
		PrizeProvider provider = null;
		// Providers are created once per name and cached. An unknown name makes Type.GetType
		// return null, and CreateInstance then throws.
		if (!prizeProviders.TryGetValue(providerName, out provider))
		{
			provider = (PrizeProvider)Activator.CreateInstance(System.Type.GetType(providerName));
			prizeProviders.Add(providerName, provider);
		}
		
		return provider;
	}

	void On_GameReady ()
	{
	}
	
	private void LoadLeaderboardAndSubmitLastScore()
	{
		if (TASingleton<FacebookManager>.Instance.IsLoggedIn())
		{
			TASingleton<LeaderboardManager>.Instance.LoadLeaderboard(
				(Leaderboard leaderboard) =>
				{
					if (IsContestActive())
					{
						SubmitLastGameScore(leaderboard);
					}
				});
		}
	}
	
	private void HandleScoreSubmitTimeoutIfNeeded()
	{
		// Runs defaultTimeout seconds after a submit starts; a completed submit has already
		// cleared unsubmittedScore, so nothing fires.
		if (unsubmittedScore > 0)
		{
			OnSubmitScoreTimeout();
		}
	}
	
	public void CancelScoreSubmit()
	{
		unsubmittedScore = 0;
	}
	
	public void RetryScoreSubmit()
	{
		// The logged-in branches of SubmitScoreIfNeeded resubmit the current game XP, not this
		// value; unsubmittedScore is used only in the final branch.
		SubmitScoreIfNeeded(unsubmittedScore);
	}
	
	private int GetMyScoreFromLeaderboard(Leaderboard leaderboard)
	{
		int myScoreFromLeaderboard = -1;
		if (leaderboard != null)
		{
			Leader myLeader = leaderboard.FindLeaderById(TASingleton<FacebookManager>.Instance.GetUserId());
			if (myLeader != null)
			{
				myScoreFromLeaderboard = myLeader.score;
			}
		}
		return myScoreFromLeaderboard;
	}
	
	private void SubmitLastGameScore(Leaderboard leaderboard)
	{
		// must update the new goal before submitting the new score, because the goal index is used to check if achievement was achieved
		UpdateNextGoal(leaderboard);
		if (leaderboard != null)
		{
			// For example, a leaderboard score of 400 plus 150 unsubmitted gives 550. If the
			// player is missing, unsubmittedScore stays set and the timeout event fires.
			int myScore = GetMyScoreFromLeaderboard(leaderboard);
			if (myScore >= 0)
			{
				myScore += unsubmittedScore;
				CheckGoals(myScore);
				unsubmittedScore = 0;
				myLastKnownScore = myScore;
                TASingleton<FacebookManager>.Instance.UpdatePlayerScore(myScore);
            }
		}
	}
	
	public int MyLastKnownScore
	{
		get { return myLastKnownScore; }
	}

	public bool HasUnsubmittedScore () {
		return TASingleton<FacebookManager>.Instance.IsLoggedIn() && unsubmittedScore > 0;
	}

	public bool IsRaceOver()
	{
        // contestEndRealTimeSinceStartup is 0 until a refresh, so before then this is true
        // whenever the player is logged in with friends.
        return TASingleton<FacebookManager>.Instance.IsLoggedIn() &&
            HasPlayingFriends() &&
            Time.realtimeSinceStartup >= contestEndRealTimeSinceStartup;
	}
	
	private void SubmitScoreIfNeeded(int defaultScore)
	{
		int xpGainedInGame = TASingleton<ScoreManager>.Instance.GetTotalXP(); 
		// An active contest submits directly. A logged-in player with friends or no leaderboard
		// yet refreshes contest info first. Otherwise defaultScore is only stored, so
		// On_GameStop's 0 clears it.
		if (IsContestActive())
		{
			unsubmittedScore = xpGainedInGame;
			Invoke("HandleScoreSubmitTimeoutIfNeeded", TASingleton<FacebookManager>.Instance.defaultTimeout);
			LoadLeaderboardAndSubmitLastScore();
		}
		else if (TASingleton<FacebookManager>.Instance.IsLoggedIn() && 
                    (TASingleton<LeaderboardManager>.Instance.GetLeaderboard() == null || HasPlayingFriends()))
		{
			unsubmittedScore = xpGainedInGame;
			Invoke("HandleScoreSubmitTimeoutIfNeeded", TASingleton<FacebookManager>.Instance.defaultTimeout);
			RefreshContestInfo(LoadLeaderboardAndSubmitLastScore);
		}
		else
		{
			unsubmittedScore = defaultScore;
		}
	}

	void On_GameStop ()
	{
		SubmitScoreIfNeeded(0);
	}
	
	private void OnFacebookLoginSuccess()
	{
		RefreshContestInfo(null);
	}
	
	public void UpdateNextGoal(Leaderboard leaderboard)
	{
        if (IsContestActive() && leaderboard != null)
        {
			// The highest score over all leaders, floored at 0, picks the next goal, so a goal
			// counts as reached once anyone's score passes it.
			int maxScore = 0;
			foreach (Leader leader in leaderboard.ScoreLeaders)
			{
				if (leader.score > maxScore)
				{
					maxScore = leader.score;
				}
			}
			
			nextGoalIndex = GetNextGoalIndexForScore(maxScore);
		}
		else if (initialized)
		{
			nextGoalIndex = GOAL_INACTIVE;
		}
		else
		{
			nextGoalIndex = GOAL_NOT_INITIALIZED;
		}
	}
	
	void On_LeaderboardLoaded (Leaderboard leaderboard)
	{
		// Seeds the cached score only until a leaderboard containing the player arrives.
		if (myLastKnownScore < 0)
		{
			myLastKnownScore = GetMyScoreFromLeaderboard(leaderboard);
		}

		UpdateNextGoal(leaderboard);
	}
	
	/// <summary>
	/// The events are static, so unsubscribing in OnDisable and OnDestroy stops them calling a
	/// disabled or destroyed instance; removing an absent handler does nothing.
	/// </summary>
	void OnEnable()
	{
		LeaderboardManager.On_LeaderboardLoaded += On_LeaderboardLoaded;
		GameWorldController.On_GameReady += On_GameReady;
		GameManager.On_GameStop += On_GameStop;
		FacebookManager.OnFacebookLoginSuccess += OnFacebookLoginSuccess;
	}
	
	void OnDisable()
	{
		LeaderboardManager.On_LeaderboardLoaded -= On_LeaderboardLoaded;
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
		FacebookManager.OnFacebookLoginSuccess -= OnFacebookLoginSuccess;
	}
	
	void OnDestroy()
	{
		LeaderboardManager.On_LeaderboardLoaded -= On_LeaderboardLoaded;
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
		FacebookManager.OnFacebookLoginSuccess -= OnFacebookLoginSuccess;
	}
}
