/*
 * Runs a main menu screen. Update waits until the game director stops reporting not-ready. It then
 * reveals the tap-to-play button and tries a main menu ad once. Every NGUI click comes into
 * OnClick, which dispatches on the clicked object's name. A first group of buttons is debounced
 * through the shared ready flag, which is cleared and restored 0.2 s later. A second group runs
 * whenever the buttons are up. Store purchase events, subscribed in OnEnable, bring the buttons
 * back after a purchase completes, is cancelled or fails. Escape closes an open dialog, or quits
 * if none is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClickHandler : MonoBehaviour
{
	/// <summary>
	/// Gates the per-frame menu work in Update and the first switch in OnClick. Start sets it on a
	/// game restart, Update sets it once the director is ready, SetReadyIn restores it after a
	/// click, and On_GameRestartGoHomeHandler sets it directly.
	/// </summary>
	private bool ready;
	private bool systemReady;
	private bool sparkleReady;
	private bool taskReady;
	/// <summary>
	/// Set only by DisplayButtons. Until then OnClick drops every click.
	/// </summary>
	private bool buttonsUp;

	/// <summary>
	/// Makes the main menu ad request happen at most once for the life of this component.
	/// </summary>
	private bool displayedAd = false;

	public UITweener tweenButton1;
	public UITweener tweenButton2;
	public UITweener tweenButton3;
	public GameObject tapToPlayButton;
	public GameObject loadingLabel;
	public LeaderboardDialog leaderboardDialog;
	public UserMessagesDialog userMessagesDialog;
	public InfoDialog infoDialog;
	public UIButton soundButton;
	public UIButton noAdsButton;
	public GameObject[] allButtons;
	public GameObject moreGamesButton;
	public GameObject langPanel;
	public UITweener langPanelTween;
	public GameObject langButton;

	// Use this for initialization
	private void Awake() 
	{
		moreGamesButton.SetActive(true);
		// Moves the language panel to world x = 0 and keeps its current y and z.
		langPanel.transform.position = new Vector3 (0, langPanel.transform.position.y, langPanel.transform.position.z);
	}

	// Use this for initialization
	private void Start () 
	{
        // Fills the language button and the sound button before any other setup, so they show the
        // current language and sound state from the first frame.
        OnLocalize();

        // A restart means the director was already ready, so the readiness poll in Update is
        // skipped.
        if (TASingleton<GameDirector>.Instance.getGameState() == GameState.GameRestart)
        {
            ready = true;
        }
        // OnClick receives the clicked GameObject and switches on its name, so button object names
        // must match the case labels exactly.
        Utility.NGUIAttachOnclick(gameObject, OnClick);

        UpdateSoundButton();

		// When the application context holds "giftToSend", the leaderboard opens at once, without
		// its show effect.
		if (TASingleton<GameDirector>.Instance.ApplicationContext.ContainsVariable ( "giftToSend" )) {
			ShowLeaderboard ( false );
		}
	}

	private void ShowLeaderboard( bool showEffect = true ) {
		leaderboardDialog.ShowDialog ( showEffect );
	}

	// Update is called once per frame
	private void Update () 
	{
		// Escape is ignored while the main menu ad is on screen. Otherwise it closes an open
		// dialog first and quits only when no dialog is open.
		if (Input.GetKeyDown(KeyCode.Escape) && !TASingleton<GameManager>.Instance.AdComp.IsMainMenuAdShowing ())
		{
			if (TASingleton<GameDirector>.Instance.IsDialogOpen()) {
				TASingleton<GameDirector>.Instance.CloseOpenDialog();
			} else {
				Utility.QuitApplication();
			}
		}
		
		if(ready)
		{
			// Check if we need to join a game
			if(TASingleton<NetworkInterface>.Instance.getJoinTA())
			{
				JoinGame();
			}
			
			if(!buttonsUp)
			{
				DisplayButtons();
			}

			// The flag is set before ShouldDisplayMainMenuAds is checked, so the check also runs
			// only once, even when it returns false.
			if(!displayedAd)
			{
				displayedAd = true;
				if(TASingleton<GameManager>.Instance.ShouldDisplayMainMenuAds())
				{
					TASingleton<GameManager>.Instance.AdComp.DisplayMainMenuAd ();
				}
			}
		}
		else
		{
			// IsNotReady is a negative test, so ready turns on in the first frame where it returns
			// false.
			if(!TASingleton<GameDirector>.Instance.IsNotReady())
			{
				ready = true;
			}
		}
	}

	#region toggle sound button
	/// <summary>
	/// The sprite and the localized label both follow IsSoundOn. OnLocalize also calls this, so the
	/// label is re-localized after a language change.
	/// </summary>
	private void UpdateSoundButton() {
		soundButton.transform.FindChild ( "Background" ).GetComponent < UISprite > ().spriteName = TASingleton<GameSettings>.Instance.IsSoundOn ? "sound_on" : "sound_off";

		if ( TASingleton<GameSettings>.Instance.IsSoundOn ) {
			C4Localization.LocalizeLabel ( soundButton.transform.FindChild ( "Label" ).GetComponent < UILabel > () , "mainmenu_sound_on" );
		} else {
			C4Localization.LocalizeLabel ( soundButton.transform.FindChild ( "Label" ).GetComponent < UILabel > () , "mainmenu_sound_off" );
		}
	}
	#endregion

	#region display buttons
	/// <summary>
	/// Turns on each entry of allButtons 0.1 s apart. With five buttons, the last one appears 0.4 s
	/// after the first.
	/// </summary>
	private IEnumerator DisplayButtonsSequentially() {
		foreach ( GameObject button in allButtons ) {
			NGUITools.SetActive ( button , true );
			yield return new WaitForSeconds ( 0.1f );
		}
	}

	/// <summary>
	/// Sets buttonsUp before touching the UI, hides the loading label, shows tap-to-play and keeps
	/// the no-ads button hidden. The store callbacks call this again after a purchase attempt.
	/// </summary>
	private void DisplayButtons()
	{
		buttonsUp = true;
		loadingLabel.SetActive ( false );
		tapToPlayButton.SetActive ( true );
		noAdsButton.gameObject.SetActive ( false );
	}
	#endregion

	#region game launching
	/// <summary>
	/// Forces generated movement. If no SiteID is set, copies the default site's ID and route. The
	/// director is told SettingChanged only after those fields are final. Level 1 goes straight to
	/// the game scene; any other level goes to the lobby.
	/// </summary>
	private void PlayCampaign () {
		TASingleton<GameSettings>.Instance.MovementMode = NavSourceEnum.GENERATED;

		if ( Utility.IsEmptyString ( TASingleton<GameSettings>.Instance.SiteID ) ) {
			SiteDef defaultSite = TASingleton<SiteCacheManager>.Instance.GetDefaultSite ();
			TASingleton<GameSettings>.Instance.SiteID = defaultSite.siteID;
			TASingleton<GameSettings>.Instance.Route = defaultSite.route;
		}

		TASingleton<GameDirector>.Instance.SettingChanged();

		if ( TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel() == 1 ) {
			TASingleton<GameDirector>.Instance.GoGameScene();
		} else {
			TASingleton<GameDirector>.Instance.GoLobby();
		}
	}
	#endregion

	#region localization control
	/// <summary>
	/// Restores ready after the given delay. OnClick uses 0.2 s to drop a repeated click.
	/// </summary>
	private IEnumerator SetReadyIn(float time)
	{
		yield return new WaitForSeconds(time);
		ready = true;
	}

	/// <summary>
	/// When the panel is open, the tween plays backwards and the panel is deactivated after the
	/// tween's duration. CancelInvoke stops an earlier pending hide from firing in the middle of a
	/// new animation. When the panel is closed, it is activated first so the forward tween is
	/// visible.
	/// </summary>
	private void ToggleLangPanel ( bool forceClose = false ) {
		if ( langPanel.activeSelf ) {
			langPanelTween.Play ( false );
			CancelInvoke ( "HideLangPanel" );
			Invoke ( "HideLangPanel" , langPanelTween.duration );
		} else {
			langPanel.SetActive ( true );
			langPanelTween.Play ( true );
		}
	}

	private void HideLangPanel () {
		langPanel.SetActive ( false );
	}

	/// <summary>
	/// Refreshes the language button's flag sprite and name from the current C4Localization
	/// language, then updates the sound button.
	/// </summary>
	private void OnLocalize () {
		langButton.transform.FindChild ( "Background" ).GetComponent < UISprite > ().spriteName = C4Localization.instance.GetCurrentLangSprite ();
		langButton.transform.FindChild ( "Label" ).GetComponent < UILabel > ().text = C4Localization.instance.GetCurrentLangName ();

		UpdateSoundButton ();
	}
	#endregion

	#region button on click handling
	/// <summary>
	/// Clicks are ignored until the buttons are up and while the ad shows. Example: tapping
	/// TapToPlayButton twice 0.1 s apart calls PlayCampaign once, because the second tap comes
	/// while ready is still false.
	/// </summary>
	private void OnClick(GameObject go)
	{
		if(!buttonsUp)
		{
			return;
		}

		if ( TASingleton<GameManager>.Instance.AdComp.IsMainMenuAdShowing () ) {
			return;
		}

		if ( ready )
		{
			// Cleared before the switch, so every case below is debounced for 0.2 s.
			ready = false;
			StartCoroutine(SetReadyIn(0.2f));

			switch(go.name)
			{
				#region localization mode

				#region localization buttons
				// Each language button sets its own ID from 0 to 4, refreshes localized text and
				// then toggles the language panel.
				case "EnglishButton":
			{
						C4Localization.instance.currentLangID = 0;
						C4Localization.instance.RefreshLanguage ();
						
						ToggleLangPanel ();
						break;
					}
				case "FrenchButton":
					{
						C4Localization.instance.currentLangID = 1;
						C4Localization.instance.RefreshLanguage ();
						
						ToggleLangPanel ();
						break;
					}
				case "SpanishButton":
					{
						C4Localization.instance.currentLangID = 2;
						C4Localization.instance.RefreshLanguage ();
						
						ToggleLangPanel ();
						break;
					}
				case "RussianButton":
					{
						C4Localization.instance.currentLangID = 3;
						C4Localization.instance.RefreshLanguage ();
						
						ToggleLangPanel ();
						break;
					}
				case "GermanButton":
					{
						C4Localization.instance.currentLangID = 4;
						C4Localization.instance.RefreshLanguage ();
						
						ToggleLangPanel ();
						break;
					}
				case "LangButton":
					{
						ToggleLangPanel ();
						break;
					}
				#endregion

				#endregion
				case "PlayCampaign":
			{
					PlayCampaign ();
					break;
				}
				case "TapToPlayButton":
			{
					PlayCampaign ();
					break;
				}
				case "PlayGPS":
			{
					StartGame();
					break;
				}
				case "Solo":
			{
					// Each network button sets NetMode first, because StartGame and JoinGame do
					// not set it themselves.
					TASingleton<NetworkInterface>.Instance.NetMode = NetworkModeEnum.SOLO;
					StartGame();
					break;
				}
				case "Join":
			{
					TASingleton<NetworkInterface>.Instance.NetMode = NetworkModeEnum.CLIENT;
					JoinGame();
					break;
				}
				case "Invite":
			{
					TASingleton<NetworkInterface>.Instance.NetMode = NetworkModeEnum.HOST;
					StartGame();
					break;
				}

				case "SoundButton":
			{
					TASingleton<GameSettings>.Instance.ToggleSound ( true );
					UpdateSoundButton ();
					break;
				}

				// Hides the no-ads button, shows a wait message without animation and asks the
				// store to buy the remove-ads pack. The result comes back through the OnPurchase
				// handlers below.
				case "NoAdsButton":
			{
					noAdsButton.gameObject.SetActive ( false );
					TASingleton<GUIObjects>.Instance.messageDialog.ShowMessage("storescene_remove_ads", "store_pkg_contacting", MessageDialog.WAIT_ICON, false );
					TASingleton<StoreManager>.Instance.BuyItem ( TASingleton<StoreManager>.Instance.FindRemoveAdsPack ().itemId );
					break;
				}

				case "FacebookButton":
			{
					TASingleton<FacebookManager>.Instance.Login ( null , null , true );
					break;
				}

				case "CloseDialog":
			{
					TASingleton<GameDirector>.Instance.CloseOpenDialog ();
					break;
				}

				case "BuyCoins":
			{
					// Each store button passes its own source string to GoStore.
					TASingleton<GameDirector>.Instance.GoStore ( "MainMenuBuyCoinsButton" );
					break;
				}
				case "ShopButton":
			{
					TASingleton<GameDirector>.Instance.GoStore ( "MainMenuShopButton" );
					break;
				}
				case "SaleTip":
			{
					TASingleton<GameDirector>.Instance.GoStore ( "MainMenuSaleTip" );
					break;
				}
			}
		}
			
		// This switch is not gated by ready, so these buttons react even inside the 0.2 s window.
		switch(go.name)
		{
			case "SettingsButton":
			{
				TASingleton<GameDirector>.Instance.GoSettings();
				break;
			}
			case "StatsButton":
			{
				TASingleton<GameDirector>.Instance.GoStats();
				break;
			}
			case "LeadersButton":
			{
				ShowLeaderboard ();
				break;
			}
			case "MessagesButton":
			{
				userMessagesDialog.ShowDialog ();
				break;
			}
			case "InfoButton":
			{
				infoDialog.ShowDialog ();
				break;
			}
			case "MoreGamesButton":
			{
				TASingleton<GameManager>.Instance.AdComp.DisplayMoreGames();
				break;
			}
			case "EmailBYW":
			{
				Application.OpenURL("mailto:contact@mail.example");
				break;
			}
		}
	}
	#endregion

	/// <summary>
	/// Goes to the lobby. The network mode must already be set by the caller.
	/// </summary>
	private void StartGame()
	{
        TASingleton<GameDirector>.Instance.GoLobby();
	}
	private void JoinGame()
	{
	}

	// Listen for the screen change event
	public void On_GameRestartGoHomeHandler()
	{
		// Marks the menu ready at once, without waiting for the director poll in Update.
		ready = true;
	}
	
	#region store handling
	/// <summary>
	/// Only the remove-ads pack shows a thank-you message and re-shows the buttons. Other items are
	/// ignored here.
	/// </summary>
	private void OnPurchaseCompleted(CoinPackStoreItem item) {
		if( TASingleton<StoreManager>.Instance.IsRemoveAdsPack(item.itemId) ) {
			TASingleton<GUIObjects>.Instance.messageDialog.SetMessage("Ads Removed", "Thank you for your purchase! Ads are now disabled :-)", "success_icon");
			DisplayButtons();
		}
	}

	/// <summary>
	/// Hides the wait dialog without animation and restores the buttons.
	/// </summary>
	private void OnPurchaseCancelled(CoinPackStoreItem item ) {
		TASingleton<GUIObjects>.Instance.messageDialog.HideMessage(false);
		DisplayButtons();
	}

	/// <summary>
	/// Replaces the wait message with a failure notice and restores the buttons.
	/// </summary>
	private void OnPurchaseFailed(string message) {
		TASingleton<GUIObjects>.Instance.messageDialog.SetMessage("Purchase Error", "Connection to store failed" , "failed_icon");
		DisplayButtons();
	}

	/// <summary>
	/// Unsubscribes in both OnDisable and OnDestroy. Removing a handler that is no longer
	/// subscribed does nothing for a C# event, so doing it twice is harmless.
	/// </summary>
	private void OnEnable() {
		StoreManager.OnPurchaseCompleted += OnPurchaseCompleted;
		StoreManager.OnPurchaseFailed += OnPurchaseFailed;
		StoreManager.OnPurchaseCancelled += OnPurchaseCancelled;
	}
	
	private void OnDisable() {
		StoreManager.OnPurchaseCompleted -= OnPurchaseCompleted;
		StoreManager.OnPurchaseFailed -= OnPurchaseFailed;
		StoreManager.OnPurchaseCancelled -= OnPurchaseCancelled;
	}
	
	private void OnDestroy() {
		// Unregister our callbacks, just to be clean.
		StoreManager.OnPurchaseCompleted -= OnPurchaseCompleted;
		StoreManager.OnPurchaseFailed -= OnPurchaseFailed;
		StoreManager.OnPurchaseCancelled -= OnPurchaseCancelled;
	}
	#endregion
}
