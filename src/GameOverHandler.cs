/*
 * Sets up the end-of-game screen. On start it shows the complete or failed panel based on the task
 * monitor's result and styles and localizes the play button to match. It opens the leaderboard at
 * once when a gift is pending. Clicks are routed by GameObject name, and most of them first push a
 * changed player name to the profile before navigating or opening a dialog.
 */
using UnityEngine;

public class GameOverHandler : MonoBehaviour {
	public GameObject Failed;
	public GameObject Complete;
	public UILabel playerNameLabel;
	public GUIDialog leaderboardDialog;
	public UserMessagesDialog userMessagesDialog;
	public UIButton playButton;
	
	public delegate void OnGameRestartHandler();
	public static event OnGameRestartHandler On_GameRestart;

	void Start() {
        Utility.NGUIAttachOnclick(gameObject, OnClick);
		string buttonSprite;
		string buttonMessage;

		if (TASingleton<GameTaskMonitor>.Instance.GetTaskCompleteState()) {
			buttonSprite = "sbutton_green";
			buttonMessage = "general_continue";

            if (Complete != null) {
                Complete.SetActive(true);

                // When the score was already shown, the panel's tweens and particles are skipped
                // so the result appears without its intro.
                if (TASingleton<ScoreManager>.Instance.WasScoreDisplayedToUser()) {
                    CancelAllUIEffects(Complete);
                }
            }

            if (Failed != null) {
                Failed.SetActive(false);
            }
		}
		else {
			buttonSprite = "sbutton_orange";
			buttonMessage = "gameover_try_again";

            if (Complete != null) {
                Complete.SetActive(false);
            }

            if (Failed != null) {
                Failed.SetActive(true);

                if (TASingleton<ScoreManager>.Instance.WasScoreDisplayedToUser()) {
                    CancelAllUIEffects(Failed);
                }
            }
		}
		
		playButton.gameObject.FindChild("Background").GetComponent<UISprite>().spriteName = buttonSprite;
		C4Localization.LocalizeLabel(playButton.gameObject.FindChild("ButtonLabel").GetComponent<UILabel>(), buttonMessage);
		
		// The leaderboard opens without its effect when the application context holds a giftToSend
		// variable.
		if (TASingleton<GameDirector>.Instance.ApplicationContext.ContainsVariable("giftToSend")) {
			leaderboardDialog.ShowDialog(false);
		}
	}

    private void CancelAllUIEffects(GameObject go) {
        var tweeners = go.GetComponents<UITweener>();
        foreach (var tweener in tweeners) {
            // A near-zero duration with no delay makes each tween jump to its end state. Particle
            // objects in the children, inactive ones included, are switched off.
            tweener.duration = 0.001f;
            tweener.delay = 0f;
            tweener.Play(forward: true);
        }

        var particles = go.GetComponentsInChildren<ParticleSystem>(true);
        foreach(var particle in particles) {
            particle.gameObject.SetActive(false);
        }
    }

	void Update() {
		// Escape only closes a dialog that is open and otherwise does nothing.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (TASingleton<GameDirector>.Instance.IsDialogOpen()) {
				TASingleton<GameDirector>.Instance.CloseOpenDialog();
			}
		}
	}
	
	/// <summary>
	/// Acts only when the name label differs from the stored display name. It then stores the new
	/// name, saves the profile and sends a full-balance player update carrying the new profile.
	/// </summary>
	void UpdateProfileIfNeeded() {
		PlayerStatsNetworkTransform p = new PlayerStatsNetworkTransform();
		p.SetBalanceUpdateMode(BalanceUpdateMode.FULL);
		
		string oldDisplayName = TASingleton<ProfileManager>.Instance.GetDisplayName();
		string newDisplayName = playerNameLabel.text;
		if (oldDisplayName != newDisplayName) {
			TASingleton<ProfileManager>.Instance.setDisplayName(newDisplayName);
			PlayerProfile profile = new PlayerProfile(TASingleton<ProfileManager>.Instance.GetEmailAddress(), newDisplayName);
			p.SetPlayerProfile(profile);
		
			TASingleton<PlayerController>.Instance.SaveMyProfile();
			TASingleton<NetworkInterface>.Instance.UpdatePlayer(p);
		}
	}
	
	void GoHome() {
		UpdateProfileIfNeeded();
		TASingleton<GameDirector>.Instance.GoHome();
	}
	
	/// <summary>
	/// Button names not listed here do nothing.
	/// </summary>
	void OnClick(GameObject go) {
		switch (go.name) {
		case "HomeButton":
			GoHome();
			break;
		case "StatsButton":
			UpdateProfileIfNeeded();
			TASingleton<GameDirector>.Instance.GoStats();
			break;
		case "PlayAgainButton":
			// confirm that the profile was properly updated
			UpdateProfileIfNeeded();
		
			TASingleton<GameDirector>.Instance.GoLobby();
			break;
		case "LeaderboardButton":
			UpdateProfileIfNeeded();
			leaderboardDialog.ShowDialog(true);
			break;
        case "ContestReminderPanel":
            UpdateProfileIfNeeded();
            leaderboardDialog.ShowDialog(true);
            break;
		case "MessagesButton":
			userMessagesDialog.ShowDialog(true);
			break;
		case "FacebookButton":
            FacebookManager fbManager = TASingleton<FacebookManager>.Instance;
            fbManager.Login(null, null, true);
			break;
		case "CloseDialog":
			TASingleton<GameDirector>.Instance.CloseOpenDialog();
			break;
		case "BuyCoins":
			TASingleton<GameDirector>.Instance.GoStore("GameOverBuyCoins");
			break;
		}
	}
}
