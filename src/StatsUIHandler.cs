/*
 * Fills a player stats screen from the rank, balance, profile and Facebook managers, and routes
 * button clicks by the clicked object's name. Start wires the clicks and does the first refresh.
 * The refresh runs again on a language change and on a debug profile apply. It also runs, through
 * coroutines polling each frame, once the Facebook login state matches what a profile change or a
 * logout expects. Leaving the screen, by the back button or by Escape with no dialog open, first
 * pushes a changed display name to the profile, settings and network. Event subscriptions last
 * only from OnEnable to OnDisable.
 */
using UnityEngine;

public class StatsUIHandler : MonoBehaviour {
    
    public   UILabel scoreLabel;
    public   UILabel coinsLabel;
    public   UILabel gemsLabel;
    public   UILabel rankLabel;
    public   UILabel nextRankLabel;
    public   UILabel distanceLabel;
    public   UILabel enemiesLabel;
    public   UILabel playerNameLabel;
    public   UITexture profileUITexture;
    public   UIInput nameInput;
    public   UIButton facebookButton;
    public   UIButton facebookLogoutButton;
    public   UILabel levelDebugProfileText;
    public   GameObject levelDebugPanel;
    
    /// <summary>
    /// Index into the debug manager's level profiles. It wraps to 0 past the end, so with 3
    /// profiles the clicks go 0, 1, 2, 0.
    /// </summary>
    private int levelDebugProfileIndex;

    private void Awake() {
        levelDebugPanel.SetActive(TASingleton<DebugManager>.Instance.IsLevelProfileSelectionEnabled());
        levelDebugProfileIndex = 0;
    }
    
    private void Start() {
        Utility.NGUIAttachOnclick(gameObject, OnClick, false);
        
        UpdateStats();
        UpdateDebugPanel();
    }
    
    private void UpdateDebugPanel()
    {
        if (TASingleton<DebugManager>.Instance.IsLevelProfileSelectionEnabled())
        {
            // Requires a non-empty profile array whenever selection is enabled.
            levelDebugProfileText.text = TASingleton<DebugManager>.Instance.levelDebugProfiles[levelDebugProfileIndex].stage.ToString();
        }
    }
    
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // Escape closes an open dialog first. Only with none open does it leave the screen,
            // saving the name as the back button does.
            if (TASingleton<GameDirector>.Instance.IsDialogOpen()) {
                TASingleton<GameDirector>.Instance.CloseOpenDialog();
            } else {
                GoBack();
            }
        }
    }
    
    /// <summary>
    /// Relabels after a language change, since the next-rank text is localized.
    /// </summary>
    private void OnLocalize() {
        UpdateStats();
    }
    
    private void UpdateStats() {
        rankLabel.text = TASingleton<RankManager>.Instance.GetRank().ToString();
        // The XP needed for the next rank is formatted and passed as a parameter of the localized
        // label.
        string xpNeeded = Utility.FormatLargeNumber(TASingleton<RankManager>.Instance.GetXPForRank(TASingleton<RankManager>.Instance.GetNextRank()));
        C4Localization.LocalizeLabel(nextRankLabel, "playerinfo_next_rank", new string[] { xpNeeded });
        scoreLabel.text = Utility.FormatLargeNumber(TASingleton<BalanceManager>.Instance.GetScore());
        coinsLabel.text = Utility.FormatLargeNumber(TASingleton<BalanceManager>.Instance.GetCoins());
        gemsLabel.text = TASingleton<BalanceManager>.Instance.GetGems().ToString();
        distanceLabel.text = Utility.FormatLargeNumber(TASingleton<BalanceManager>.Instance.GetDistance());
        enemiesLabel.text = Utility.FormatLargeNumber(TASingleton<BalanceManager>.Instance.GetEnemiesKilled());
        
        // When logged in, the screen shows the name, the picture if one is loaded, and the logout
        // button. When logged out, it shows only the login button.
        if (TASingleton<FacebookManager>.Instance.IsLoggedIn()) {
            facebookButton.gameObject.SetActive(false);
            playerNameLabel.gameObject.SetActive(true);
            playerNameLabel.text = TASingleton<ProfileManager>.Instance.GetDisplayName();
            
            Texture2D picture = TASingleton<ProfileManager>.Instance.GetPicture();
            if (picture != null) {
                profileUITexture.mainTexture = picture;
                profileUITexture.gameObject.SetActive(true);
            } else {
                profileUITexture.gameObject.SetActive(false);
            }
            
            facebookLogoutButton.gameObject.SetActive(true);
        } else {
            facebookButton.gameObject.SetActive(true);
            playerNameLabel.gameObject.SetActive(false);
            profileUITexture.gameObject.SetActive(false);
            facebookLogoutButton.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Routes by the clicked child's name, so renaming a button in the scene disconnects it.
    /// </summary>
    private void OnClick(GameObject go) {
        switch (go.name) {
        case "BackButton":
            GoBack();
            break;
        case "FacebookButton":
            // The connecting message stays up until the login success handler hides it or the
            // failure handler replaces its text.
            TASingleton<GUIObjects>.Instance.messageDialog.ShowMessage("playerinfo_player_info", "weeklyrace_connecting_msg", "clock", false);
            TASingleton<FacebookManager>.Instance.Login(() => { facebookButton.gameObject.SetActive(false); },
                null,
                true);
            break;
        
        case "LogoutFromFacebookButton":
            TASingleton<FacebookManager>.Instance.Logout();
            // The logged-in state may still read true right after Logout, so the refresh waits
            // until IsLoggedIn turns false.
            StartCoroutine(UpdateStatsWhenLoggedOut());
            break;
        case "SwitchDebugProfileButton":
            levelDebugProfileIndex++;
            if (levelDebugProfileIndex >= TASingleton<DebugManager>.Instance.levelDebugProfiles.Length)
            {
                levelDebugProfileIndex = 0;
            }
            UpdateDebugPanel();
            break;
        case "ApplyDebugProfileButton":
            TASingleton<DebugManager>.Instance.ApplyLevelDebugProfile(TASingleton<DebugManager>.Instance.levelDebugProfiles[levelDebugProfileIndex]);
            // Relabels from the managers after the selected profile is applied.
            UpdateStats();
            break;
        }
    }
    
    private void GoBack() {
        // The name is saved before navigating away.
        UpdateProfileIfNeeded();
        TASingleton<GameDirector>.Instance.GoBack();
    }
    
    private void UpdateProfileIfNeeded() {
        PlayerStatsNetworkTransform t = new PlayerStatsNetworkTransform();
        t.SetBalanceUpdateMode(BalanceUpdateMode.FULL);
        
        string oldName = TASingleton<ProfileManager>.Instance.GetDisplayName();
        // The edited name is read from the label text. An empty label or an unchanged name skips
        // the whole update, including the network call.
        string newName = playerNameLabel.text;
        if (!string.IsNullOrEmpty(newName) && oldName != newName) {
            // The first ProfileMessage found, if any, is marked executed once a new name is set.
            UserMessage msg = TASingleton<MessageManager>.Instance.FindFirstMessage(
                m => { return m.GetType() == typeof(ProfileMessage); }
            );
            if (msg != null) {
                msg.isActionExecuted = true;
            }

            Analytics.ChangedPlayerName();
            
            TASingleton<ProfileManager>.Instance.setDisplayName(newName);
            
            PlayerProfile profile = new PlayerProfile(TASingleton<ProfileManager>.Instance.GetEmailAddress(), newName);
            t.SetPlayerProfile(profile);
            TASingleton<PlayerController>.Instance.SaveMyProfile();
            
            // Settings are saved only on the first submission.
            if (!TASingleton<GameSettings>.Instance.WasPlayerNameSubmitted) {
                TASingleton<GameSettings>.Instance.WasPlayerNameSubmitted = true;
                TASingleton<GameSettings>.Instance.Save();
            }
            
            // Sends the transform with full balance mode and the new profile.
            TASingleton<NetworkInterface>.Instance.UpdatePlayer(t);
        }
    }
    
    private void OnProfileChanged() {
        StartCoroutine(UpdateStatsWhenLoggedIn());
    }
    
    /// <summary>
    /// Polls once per frame and keeps polling while login stays false.
    /// </summary>
    private System.Collections.IEnumerator UpdateStatsWhenLoggedIn() {
        while (!TASingleton<FacebookManager>.Instance.IsLoggedIn()) {
            yield return null;
        }
        UpdateStats();
    }
    
    private void OnFacebookLoginSuccess() {
        TASingleton<GUIObjects>.Instance.messageDialog.HideMessage(true);
        facebookButton.gameObject.SetActive(false);
    }
    
    private System.Collections.IEnumerator UpdateStatsWhenLoggedOut() {
        while (TASingleton<FacebookManager>.Instance.IsLoggedIn()) {
            yield return null;
        }
        UpdateStats();
    }
    
    private void OnFacebookLoginFailed() {
        TASingleton<GUIObjects>.Instance.messageDialog.SetMessage("playerinfo_player_info", "weeklyrace_failed_connecting", "failed_icon", null);
    }

    /// <summary>
    /// These static-event subscriptions are paired with removals in OnDisable, so a disabled screen
    /// gets no callbacks.
    /// </summary>
    void OnEnable() {
        ProfileManager.OnProfileChanged += OnProfileChanged;
        FacebookManager.OnFacebookLoginSuccess += OnFacebookLoginSuccess;
        FacebookManager.OnFacebookLoginFailed += OnFacebookLoginFailed;
    }

    void OnDisable() {
        ProfileManager.OnProfileChanged -= OnProfileChanged;
        FacebookManager.OnFacebookLoginSuccess -= OnFacebookLoginSuccess;
        FacebookManager.OnFacebookLoginFailed -= OnFacebookLoginFailed;
    }
}
