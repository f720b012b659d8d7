/*
 * Holds per-level and per-round tuning and turns the current round and level into difficulty
 * values for the rest of the game. A stage number maps to a round and a level within it, and the
 * calculated level numbers every level across rounds. Most getters derive their value from these
 * numbers with caps or logarithmic curves. When the init task is ready, the current level is
 * refreshed from the active task, which also updates the score multiplier and analytics and
 * rerolls the weather. Changing the round rerolls the weather from that round's profile, and Reset
 * recomputes round-based tuning at scene start or restart.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class LevelProfile {
	public string level;
	public int stageEndTurnPathIndex = 2;
	public string weatherId;
	public bool useFrontCamera;
	public bool hasBonusWheel;
	public string defaultMusic;
	public string stopAttackMusic;
	public string singleEnemyCarType;
	public int stressFactorAddOn;
}

[Serializable]
public class RoundProfile {
	public String roundName;
	public string[] weatherIDs;
}

[Serializable]
public class StageCompletionMessage {
	public int stage;
	public string message;
}

public class LevelManager : TASingleton<LevelManager>
{
	public int numberOfLevelsPerRound;
	public int maxDifficulty;	
	
	int currentLevel;
	int attemptsInCurrentStage;
	public LevelProfile[] levelProfiles;
	public RoundProfile[] roundProfiles;
	public StageCompletionMessage[] stageCompletionMessages;
	
	int currentRound = 1;
	
	public float hidingPercentage;
	public FloatRange hidingDurationRange;
	public FloatRange zoneAttackDurationRange;
	public FloatRange airplaneSpawnIntervalRange;
	public float thrownObjectDurationInAir;
	public int[] coinMultiplierPerRank;
	
	
	public static bool created = false;
	void Awake ()
	{
		if (!created) {
			DontDestroyOnLoad (gameObject);
			created = true;
		} else {
			Destroy (gameObject);
		}
	}
	
	public LevelProfile GetLevelProfile(int level) {
		return levelProfiles[level - 1];
	}
	
	public RoundProfile GetRoundProfile(int round) {
		// Rounds past the last profile wrap around: with three profiles, round 5 reads index 1.
		int index = (round - 1) % roundProfiles.Length;
		return roundProfiles[index];
	}
	
	public LevelProfile GetCurrentLevelProfile() {
		return GetLevelProfile(GetCurrentLevel());
	}
	
	public RoundProfile GetCurrentRoundProfile() {
		return GetRoundProfile(GetCurrentRound());
	}
	
	public void Init4GameScene() {
		Reset();
	}
	
	public void RunAfterRestartGameScene() {
		Reset();
	}
	
	public int GetCurrentLevel() {
		return currentLevel;
	}
	
	public int AttemptsInCurrentStage {
		get { return attemptsInCurrentStage; }
		set { attemptsInCurrentStage = value; }
	}
	
	public int GetBaseCarSpeed() {
		// Starts at 50 in round 1 and reaches the cap of 70 at round 11.
		return Mathf.Min(48 + 2 * GetCurrentRound(), 70);
	}
	
	public int GetCurrentCalculatedLevel() {
		return GetCalculatedLevel(GetCurrentRound(), GetCurrentLevel());
	}
	
	public int GetCalculatedLevel(int round, int level) {
		// Numbers levels across all rounds: with 5 levels per round, round 2 level 3 is 8.
		return numberOfLevelsPerRound * (round - 1) + level;
	}
	
	public float GetEnemyHealthMultiplier() {
		// A base-6 log floored at 1, so calculated levels 1 to 6 give 1 and level 36 gives 2.
		return Mathf.Max(Mathf.Log(GetCurrentCalculatedLevel(), 6), 1f);
	}
	
	public float GetEnemyDamageMultiplier() {
		return Mathf.Max(Mathf.Log(GetCurrentCalculatedLevel(), 5), 1f);
	}
	
	public float GetMoveableSpawnInterval() {
		int stressFactor = GetCurrentRound() + GetCurrentLevelProfile().stressFactorAddOn;
		// The angle falls from 45 degrees at stress 1 to 15 degrees at stress 20, giving 2.4 × tan
		// 45° = 2.4 down to about 0.64. Stress is capped at 24, which gives about 0.37.
		float result = 2.4f * Mathf.Tan((45f - (30f * (Mathf.Min(24f, stressFactor) - 1f)) / 19f) * Mathf.Deg2Rad);
		return result;
	}
	
	public float GetMoveableSpeedAddOn() {
		return 20 + 2 * GetCurrentRound();
	}
	
	public float GetStopAttackInterval() {
		if (GetCurrentCalculatedLevel() == 1) {
			return 2.85f;
		} else {
			// Calculated level 1 is fixed at 2.85. After that the value starts at 1.2 in round 1
			// and reaches the 0.2 floor at round 20.
			return Mathf.Max(1.2f - Mathf.Log(GetCurrentRound(), 20), 0.2f);	
		}
	}
	
	public float GetAttackWarningTime() {
		return 0f;
	}
	
	public FloatRange GetAirplaneSpawnIntervalRange() {
		return airplaneSpawnIntervalRange;
	}
	
	
	public float GetThrowerHidingPercentage() {
		return hidingPercentage;
	}
	
	public FloatRange GetZoneAttackDurationRange() {
		return zoneAttackDurationRange;
	}

	public FloatRange GetThrowerHidingDurationRange() {
		return hidingDurationRange;
	}
	
	public float GetAttackMaxWarningTime() {
		return 1f;
	}
	
	public float GetAttackZoneSwitchPercentage() {
		return 0;
	}
	
	public float GetCrossHairMinSize() {
		return 3.5f;
	}
	
	public float GetCrossHairMaxSize() {
		return GetCrossHairMinSize();
	}
	
	public float GetThrownObjectDurationInAir() {
		return thrownObjectDurationInAir;
	}
	
	public float GetAirBombMinDurationInAir() {
		// Rounds past 5 count as 5. Rounds 1 to 4 give a log of at most 1, so the result is 1.25;
		// from round 5 it is about 1.25 / 1.16 ≈ 1.08.
		float value = Mathf.Min(GetCurrentRound(), 5);
		return 1.25f / Mathf.Max(Mathf.Log(value, 4), 1);
	}
	
	public float GetAirBombMaxDurationInAir()
	{
		return GetAirBombMinDurationInAir() * 1.25f;	
	}
	
	public float GetRedTrafficLightDuration() {
		// There is no red light below calculated level 5. From there the duration is 3 + 2 ×
		// round, so 5 in round 1.
		if (GetCurrentCalculatedLevel() < 5) {
			return 0;
		}
		int currentRound = GetCurrentRound();
		return 3 + currentRound * 2;
	}
	
	public int GetCoinsAwardMultiplier() {
		// Rank 1 reads index 0, and ranks beyond the array reuse its last entry.
		int index = Mathf.Min(TASingleton<RankManager>.Instance.GetRank() - 1, coinMultiplierPerRank.Length - 1);
		return coinMultiplierPerRank[index];
	}
	
	public int GetBulletsRate() {
		int currentRound = GetCurrentRound();
		return Mathf.Min(currentRound + 3, 10);
	}
	
	public float GetRoofShooterSpawnPercent() {
		int currentRound = GetCurrentRound();
		return Mathf.Min(0.1f + currentRound / 20f, 0.9f);
	}
	
	public float GetSideCarSpeedReduction() {
		int currentLevel = GetCurrentCalculatedLevel();
		if (currentLevel <= 6) {
			return 0.4f;
		}
		
		if (currentLevel <= 10) {
			return 0.6f;
		}
		
		// Past level 10 the reduction rises by 0.1 per level, from 0.7 at level 11, and is capped
		// at 1 from level 14.
		float result = (currentLevel - 4) / 10f;	
		if (result > 1) {
			result = 1;
		}
		
		return result;
	}
	
	public int ConvertStageToLevel(int stage) {
		// Gives the same result as GetLevelForStage: with 5 levels per round, stage 7 gives 2 and
		// stage 10 gives 5.
		return ((stage - 1) % numberOfLevelsPerRound) + 1;
	}
	
	public bool ShouldGetBonus() {
		int stage = TASingleton<GameSettings>.Instance.LastCompletedStage;
		return GetLevelProfile(ConvertStageToLevel(stage)).hasBonusWheel;
	}
	
	public string GetStageCompletionUserMessageText() {
		int stage = TASingleton<GameSettings>.Instance.LastCompletedStage;
		foreach (StageCompletionMessage item in stageCompletionMessages) {
			if (item.stage == stage) {
				return item.message;
			}
		}
		return null;
	}
	
	
	float ValueOfCurrentRound(int minRound, int maxRound, float minValue, float maxValue)
	{
		// InverseLerp clamps its ratio to 0..1, so rounds outside minRound..maxRound get the end
		// values.
		float ratio = Mathf.InverseLerp(minRound, maxRound, GetCurrentRound());
		return Mathf.Lerp(minValue, maxValue, ratio);
	}
	
	float ValueOfCurrentRoundFromList(params float[] values)
	{
		// Round 1 reads the first value, and rounds past the list repeat its last value. For
		// example, round 10 gets 0.6 from the eight-entry hidingPercentage list.
		int index = GetCurrentRound() - 1;
		if (index < values.Length) {
			return values[index];
		} else {
			return values[values.Length - 1];
		}
	}
	
	public int GetAirplaneBombCount()
	{
		return GetCurrentRound() <= 5 ? 1 : 2;
	}
	
	void Reset() {
		// These values come from the round that is current when a scene starts or restarts. A
		// later SetCurrentRound leaves them unchanged until the next Reset.
		hidingPercentage = ValueOfCurrentRoundFromList(1, 0.9f, 0.85f, 0.8f, 0.75f, 0.7f, 0.65f, 0.6f);
		hidingDurationRange = new FloatRange(3, 5);
		zoneAttackDurationRange = new FloatRange(5, 10);
		airplaneSpawnIntervalRange = new FloatRange(1.5f, ValueOfCurrentRoundFromList(5, 5, 4, 4, 3.5f, 3.5f, 3));
		thrownObjectDurationInAir = ValueOfCurrentRoundFromList(1.5f, 1.5f, 1.4f, 1.4f, 1.3f, 1.3f, 1.2f);
	}
	
	void On_GameReady()
	{
	}
	
	void On_GameStop()
	{
	}
	
	void On_InitTaskReady()
	{
		UpdateCurrentLevel();
	}
	
	void On_ActiveTaskChanged()
	{
		UpdateCurrentLevel();
	}
	
	public int GetCurrentRound()
	{
		return currentRound;
	}
	
	public int GetRoundForStage(int stage)
	{
		// Integer division groups stages into rounds: with 5 levels per round, stages 1 to 5 are
		// round 1 and stage 7 is round 2.
		return ((stage - 1) / numberOfLevelsPerRound) + 1;
	}
	
	public int GetLevelForStage(int stage)
	{
		int result = stage % numberOfLevelsPerRound;
		if (result == 0) {
			result = numberOfLevelsPerRound;
		}
		return result;
	}
	
	public void SetCurrentRound(int round)
	{
		currentRound = round;
		UpdateWeather();
	}
	
	void UpdateWeather()
	{
		TASingleton<WeatherGen>.Instance.SetCurrentWeather(Utility.RandomItem(GetCurrentRoundProfile().weatherIDs));
	}
	
	public void MoveToNextRound()
	{
		// The notification carries the round just finished, before currentRound moves on.
		TASingleton<MessageManager>.Instance.AddNewDayCompletedNotification(currentRound);
		TASingleton<BalanceManager>.Instance.IncGems(2);
		SetCurrentRound(currentRound + 1);
	}
	
	public void UpdateCurrentLevel()
	{
		// Falls back to level 1 when no task is active.
		currentLevel = 1;
		Task activeTask = TASingleton<TaskManager>.Instance.GetActiveTask();
		if (activeTask != null) {
		  currentLevel = activeTask.GetLevel();
		}
		TASingleton<ScoreManager>.Instance.SetMultiplier(currentLevel);
		string levelName = "NYC " + GetCurrentCalculatedLevel();
		Analytics.SetCurrentLevel(levelName);
		UpdateWeather();
	}
	
	public RouteStage GetCurrentStage()
	{
		RouteDef route = TASingleton<SiteCacheManager>.Instance.GetRouteDefById(TASingleton<GameSettings>.Instance.Route);
		return route.GetStageByLevel(GetCurrentLevel());
	}
	
	void OnEnable()
	{
		GameWorldController.On_GameReady += On_GameReady;
		GameManager.On_GameStop += On_GameStop;
		GameTaskMonitor.On_InitTaskReady += On_InitTaskReady;
	}
		
	void OnDisable()
	{
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
		GameTaskMonitor.On_InitTaskReady -= On_InitTaskReady;
	}
	
	void OnDestroy()
	{
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
		GameTaskMonitor.On_InitTaskReady -= On_InitTaskReady;
	}
	

}
