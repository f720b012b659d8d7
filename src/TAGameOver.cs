/*
 * Drives the game-over screen. Start fills player, rank and contest info, then a coroutine fills
 * the per-category XP labels and animates the XP bar from the score before this run up to the
 * current score. After the animation it opens pending dialogs one at a time: contest goal, then
 * day completion, then rank promotion. Each dialog close re-runs the check until none remain,
 * after which an ad may show and the buttons panel is enabled. When a promotion has not been
 * notified yet, the rank shown starts one lower and steps up when the animated XP crosses the new
 * rank's threshold.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TAGameOver : MonoBehaviour {
	public UILabel Coins;
	public UILabel GameXP;
	public UILabel StageSuccessLabel;
	public UILabel StageSuccess;
	public UISprite StageSuccessIcon;
	public UILabel Enemies;
	public UILabel Distance;
	public UILabel Health;
	public UILabel Combos;
	public UILabel TotalScore;
	public UILabel PlayerName;
	public UILabel CurrentRank;
	public UILabel NextRank;
	public UISprite Progress;
	public GameObject coinsPanel;
	public GameObject stageSuccessPanel;
	public UILabel contestReminderLabel;
	public UILabel contestNotAvailableLabel;
	public GameObject contestStatusPanel;
	public AudioSource bipSound;
	public GUIDialog newRankDialog;
	public GoalAchievedDialog goalAchievedDialog;
	public DayCompletedDialog dayCompletedDialog;
	public GameObject continueButton;
	public GameObject buttonsPanel;

	private int initialScore;
	private int currentScore;
	private int initialRank;
	private int currentRank;
	private bool adWasShown;


	void Awake() {

	}

	void Start () {

		TASingleton<WeatherGen>.Instance.UpdateEffects2D();
		
		adWasShown = false;
		currentScore = TASingleton<BalanceManager>.Instance.GetScore();
		// Score before this run is the current score minus the XP earned in it; for example, 1200
		// now with 300 earned gives 900.
		initialScore = TASingleton<BalanceManager>.Instance.GetScore() - TASingleton<ScoreManager>.Instance.GetTotalXP();
		currentRank = TASingleton<RankManager>.Instance.GetRank();
		// A pending promotion means this run moved the player up, so the display starts one rank
		// lower.
		initialRank = TASingleton<RankManager>.Instance.HasUnnotifiedPromotion() ? currentRank - 1 : currentRank;

		// Buttons stay hidden until the animation and any dialogs or ad are done.
		buttonsPanel.SetActive(false);
		PlayerName.text = TASingleton<ProfileManager>.Instance.GetDisplayName();
		UpdateRank(initialRank);
		UpdateContestInfo();
		StartCoroutine(UpdateXPLabels());
	}

	private void UpdateRank(int rank) {
		CurrentRank.text = rank.ToString();
		NextRank.text = (rank + 1).ToString();
	}

	/// <summary>
	/// Shows progress from fromRank's threshold toward the next rank. For example, thresholds 1000
	/// and 1500 with xp 1200 give 200/500 XP and a fill of 0.4.
	/// </summary>
	private void UpdateProgress(int fromRank, int xp) {
		int nextRank = fromRank + 1; // next rank to reach
		int pXP = TASingleton<RankManager>.Instance.GetXPForRank(fromRank); // current rank
		int nextXP = TASingleton<RankManager>.Instance.GetXPForRank(nextRank); // next rank
		int deltaXP = nextXP - pXP; // total XP needed from current rank to next
		int xpOffset = xp - pXP; // number of XP toward next rank
		Progress.fillAmount = ((float)xpOffset) / deltaXP;
		TotalScore.text = xpOffset + "/" + deltaXP + " XP";
	}

	private IEnumerator UpdateLabels() {
		UpdateProgress(initialRank, initialScore);

		bool success = TASingleton<GameTaskMonitor>.Instance.GetTaskCompleteState();
		StageSuccess.text = success ? "Cleared" : "Failed";
		StageSuccessIcon.spriteName = success ? "stage_success_icon" : "stage_failed_icon";
		Coins.text = TASingleton<CollectableManager>.Instance.getTotalCoins().ToString();
		Enemies.text = TASingleton<ScoreManager>.Instance.GetTotalEnemiesKilled().ToString();
		Distance.text = ((int)TASingleton<ScoreManager>.Instance.GetTotalDistanceInMeters()).ToString();
		Health.text = TASingleton<HealthManager>.Instance.GetHealth().ToString();
		Combos.text = TASingleton<ScoreManager>.Instance.GetTotalCombosGained().ToString();

		yield return StartCoroutine(ShowTotalXP(initialScore, currentScore));
	}

	private string FormatXP(int value) {
		return "+" + value + " XP";
	}

	private IEnumerator UpdateXPLabels() {
		UpdateProgress(initialRank, initialScore);

		bool success = TASingleton<GameTaskMonitor>.Instance.GetTaskCompleteState();
		if (success) {
			StageSuccessIcon.spriteName = success ? "stage_success_icon" : "stage_failed_icon";
			StageSuccessLabel.text = "Stage " + (success ? "Cleared" : "Failed");
			StageSuccess.text = FormatXP(TASingleton<ScoreManager>.Instance.GetStageSuccessXP());
		} else {
			// On failure the whole stage panel is hidden instead of showing a failed label.
			stageSuccessPanel.gameObject.SetActive(false);
		}

		Coins.text = Utility.FormatLargeNumber(TASingleton<CollectableManager>.Instance.getTotalCoins());
		GameXP.text = TASingleton<ScoreManager>.Instance.GetTotalXP().ToString();
		Enemies.text = FormatXP(TASingleton<ScoreManager>.Instance.GetEnemiesXP());
		Distance.text = FormatXP(TASingleton<ScoreManager>.Instance.GetDistanceXP());
		Health.text = FormatXP(TASingleton<ScoreManager>.Instance.GetHealthXP());
		Combos.text = FormatXP(TASingleton<ScoreManager>.Instance.GetCombosXP());

		yield return StartCoroutine(ShowTotalXP(initialScore, currentScore));
	}

	/// <summary>
	/// Three outcomes. Not logged in shows only the reminder. Logged in with an active contest, a
	/// known score of zero or more and a next goal shows the score, target and flag. Any other
	/// logged-in case shows the not-available label.
	/// </summary>
	private void UpdateContestInfo() {
		if (TASingleton<FacebookManager>.Instance.IsLoggedIn()) {
			contestReminderLabel.gameObject.SetActive(false);
			if (TASingleton<ContestManager>.Instance.IsContestActive()
					&& TASingleton<ContestManager>.Instance.MyLastKnownScore >= 0) {
				if (TASingleton<ContestManager>.Instance.NextGoal != null) {
					contestNotAvailableLabel.gameObject.SetActive(false);
					contestStatusPanel.SetActive(true);
					contestStatusPanel.FindChild("ContestScoreDigits").GetComponent<UILabel>().text = Utility.FormatLargeNumber(TASingleton<ContestManager>.Instance.MyLastKnownScore);
					contestStatusPanel.FindChild("ContestTargetDigits").GetComponent<UILabel>().text = Utility.FormatLargeNumber(TASingleton<ContestManager>.Instance.NextGoal.targetScore);
					// The sprite name comes from the goal index; index 2 selects goal_flag_2.
					contestStatusPanel.FindChild("FlagIcon").GetComponent<UISprite>().spriteName = "goal_flag_" + TASingleton<ContestManager>.Instance.NextGoalIndex;
				} else {
					contestStatusPanel.SetActive(false);
					contestNotAvailableLabel.gameObject.SetActive(true);
				}
			} else {
				contestStatusPanel.SetActive(false);
				contestNotAvailableLabel.gameObject.SetActive(true);
			}
		} else {
			contestReminderLabel.gameObject.SetActive(true);
			contestNotAvailableLabel.gameObject.SetActive(false);
			contestStatusPanel.SetActive(false);
		}
	}

	private IEnumerator ShowTotalXP(int from, int to) { /*from must be less to*/
		// If this score was already shown, the bar jumps straight to its final state and the
		// count-up is skipped.
		if (TASingleton<ScoreManager>.Instance.WasScoreDisplayedToUser()) {
			UpdateProgress(currentRank, to);
		} else {
			TotalScore.GetComponent<TweenScale>().enabled = true;
			// Without a pending promotion, int.MaxValue means the threshold is never crossed
			// during the count-up.
			int promotionXP = TASingleton<RankManager>.Instance.HasUnnotifiedPromotion() ? TASingleton<RankManager>.Instance.GetXPForRank(currentRank) : int.MaxValue;
			UpdateProgress(initialRank, from);
			yield return new WaitForSeconds(0.1f);
			float cur = from;
			int receivedXP = to - from;
			// Caps the count-up at 90 steps of 0.01 s. For example, 450 XP gives 90 steps of 5 XP
			// and 30 XP gives 30 steps of 1; with no XP earned the loop does not run.
			int iterationCount = Mathf.Min(90, receivedXP);
			float delta = ((float)receivedXP) / iterationCount;
			int rank = initialRank;
			// The beep loops only when more than 10 XP were earned, and turning looping off at the
			// end lets the current cycle finish.
			bool playSound = receivedXP > 10;
			if (playSound) {
				bipSound.loop = true;
				bipSound.Play();
			}
			for (int i = 0; i < iterationCount; i++) {
				cur += delta;
				int curXP = Mathf.FloorToInt(cur);
				if (curXP >= promotionXP) { /* Promotion */
					rank = currentRank;
					UpdateRank(rank);
				}
				UpdateProgress(rank, curXP);
				yield return new WaitForSeconds(0.01f);
			}
			// The final update uses the exact target and current rank, which corrects any rounding
			// left by the stepped float count.
			UpdateProgress(currentRank, to);
			if (playSound) {
				bipSound.loop = false;
			}
			// Marks the score as shown, so a later pass takes the immediate branch above.
			TASingleton<ScoreManager>.Instance.ScoreDisplayedToUser();
			TotalScore.GetComponent<TweenScale>().enabled = false;
			// Resets the scale left by the disabled tween to a fixed size.
			TotalScore.transform.localScale = Vector3.one * 28f;
			yield return new WaitForSeconds(0.5f);
		}

		// Runs after either branch and starts the dialog and ad chain.
		CheckAchievements();

		TASingleton<SoundManager>.Instance.PlayThemeSound();

	}

	/// <summary>
	/// Setting adWasShown keeps CheckAchievements from queuing a second ad; the buttons appear 0.5
	/// s after the ad call.
	/// </summary>
	private void ShowAd() {
		adWasShown = true;
		TASingleton<GameManager>.Instance.AdComp.DisplayGameOverAd();
		Invoke("EnableButtons", 0.5f);
	}

	private void CheckAchievements() {
		// Short-circuiting opens at most one dialog per call: contest goal first, then day
		// completion, then promotion. Each close returns here through On_DialogClosed, and the ad
		// or button step runs only once none remain.
		if (!CheckContestGoals() && !CheckDayCompletion() && !CheckRankPromotion()) {
			if (TASingleton<GameManager>.Instance.ShouldDisplayGameOverAds() && !adWasShown) {
				Invoke("ShowAd", 0.5f);
			} else {
				EnableButtons();
			}
		}
	}

	private void EnableButtons() {
		buttonsPanel.SetActive(true);
	}

	private bool CheckRankPromotion() {
		if (TASingleton<RankManager>.Instance.HasUnnotifiedPromotion()) {
			// Marked before the dialog opens, so the next pass finds no promotion and moves on.
			TASingleton<RankManager>.Instance.MarkPromotionNotified();
			newRankDialog.ShowDialog(true);
			TASingleton<SoundManager>.Instance.PlayRankPromotionSound();
			return true;
		}
		return false;
	}

	private bool CheckContestGoals() {
		GoalAchievedNotification n = TASingleton<MessageManager>.Instance.GetNextUserNotification<GoalAchievedNotification>();
		if (n != null) {
			// Removed from the queue before showing, so the next pass does not offer it again.
			TASingleton<MessageManager>.Instance.RemoveUserNotification(n);
			goalAchievedDialog.Show(n.goal);
			return true;
		}
		return false;
	}

	private bool CheckDayCompletion() {
		DayCompletedNotification n = TASingleton<MessageManager>.Instance.GetNextUserNotification<DayCompletedNotification>();
		if (n != null) {
			TASingleton<MessageManager>.Instance.RemoveUserNotification(n);
			dayCompletedDialog.Show(n.day);
			return true;
		}
		return false;
	}

	private void On_DialogClosed(GUIDialog dialog) {
		// Closing a leaderboard dialog only refreshes the contest panel; any other dialog
		// continues the achievement chain.
		if (dialog.GetComponent<LeaderboardDialog>() != null) {
			UpdateContestInfo();
		} else {
			CheckAchievements();
		}
	}

	/// <summary>
	/// OnDisable and OnDestroy both unsubscribe; a second -= of the same handler does nothing.
	/// </summary>
	void OnEnable() {
		GameDirector.On_DialogClosed += On_DialogClosed;
	}

	void OnDisable() {
		GameDirector.On_DialogClosed -= On_DialogClosed;
	}

	void OnDestroy() {
		GameDirector.On_DialogClosed -= On_DialogClosed;
	}

}
