/*
 * Drives the weekly race leaderboard screen. Showing the dialog either reloads the leaderboard or,
 * when a gift the player could not afford was stored in the application context, reopens the
 * send-gift view for that gift's recipient. Login and leaderboard results arrive through static
 * events subscribed in OnEnable. Their handlers run coroutines that wait until ContestManager
 * reports it is initialized before showing the table, goals and prize panels. A repeating
 * UpdateRemainingTime call, started by InitializeContestInfo and cancelled in CloseDialog, keeps
 * the countdown current and redraws the panels once when the contest stops being active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardDialog : GUIDialog
{
  /// <summary>
  /// Key under which an unaffordable gift is stored in the application context. DoShowDialog reads
  /// and clears it to resume the send, and CloseDialog removes it.
  /// </summary>
  public const string GIFT_TO_SEND_VARIABLE = "giftToSend";
  public GameObject loadingPrefab;
  public LeaderboardTable leaderboardTable;
  public LeaderboardSelector leaderboardSelector;
  public GameObject errorMessage;
  public UILabel timeLabel;
  public GameObject trickOrTreatButton;
  public GameObject progressButton;
  public UILabel totalCoins;
  public GUIDialog notEnoughCoinsDialog;

  /// <summary>
  /// Set on every tick while the contest is active, so the first inactive tick afterwards can start
  /// UpdateUI exactly once. ShowDialog resets it.
  /// </summary>
  private bool wasContestActiveInLastUpdate;
  private GameObject loadingAnimation;

  private void Awake()
  {
    // Routes clicks from the dialog's child buttons to OnClick, which picks an action by the
    // clicked object's name.
    Utility.NGUIAttachOnclick(gameObject, OnClick);
  }

  private void UpdateButtons()
  {
    // Only the Score state shows the trick-or-treat button and only the Gifts state shows the
    // progress button; any other state hides both.
    trickOrTreatButton.SetActive(leaderboardTable.UIState == EntryUIState.Score);
    progressButton.SetActive(leaderboardTable.UIState == EntryUIState.Gifts);
  }

  private void UpdateBalanceLabel()
  {
    totalCoins.text = Utility.FormatLargeNumber(TASingleton<BalanceManager>.Instance.GetCoins());
  }

  private void DoInviteFriends()
  {
    // Read before inviting, because the callback needs to know whether this was the first invite
    // in order to choose the award message.
    bool firstTime = !TASingleton<FacebookManager>.Instance.HasAlreadyInvitedFriends();
    // Shows a waiting message while the invite runs; the callback below replaces its content in
    // the same message dialog.
    TASingleton<GUIObjects>.Instance.messageDialog.SetMessage(
        "weeklyrace_invite_popup_title",
        "weeklyrace_invite_popup_publish",
        "clock");
    TASingleton<FacebookManager>.Instance.InviteFriends(delegate(bool success)
        {
          if (success)
          {
            string message = "weeklyrace_invite_done";
            if (firstTime)
            {
              message = "weeklyrace_invite_done_award";
            }
            // The invite reward amount is passed as an extra argument alongside the message key.
            TASingleton<GUIObjects>.Instance.messageDialog.SetMessage(
                "weeklyrace_invite_popup_title",
                message,
                "success_icon",
                null,
                TASingleton<FacebookManager>.Instance.freeCoinsForInvitingFriends.ToString());
            // Redraws the free-coins hint on the invite button and the coin balance, so both
            // reflect the completed invite.
            UpdateBottomPanel();
            UpdateBalanceLabel();
          }
          else
          {
            TASingleton<GUIObjects>.Instance.messageDialog.SetMessage(
                "general_failed",
                "weeklyrace_invite_failed",
                "failed_icon");
          }
        });
  }

  /// <summary>
  /// Dispatches on the clicked GameObject's name, so a button renamed in the scene no longer
  /// reaches its case. Names without a case do nothing.
  /// </summary>
  private void OnClick(GameObject go)
  {
    switch (go.name)
    {
      case "ConnectToFacebookButton":
        // Hides the not-connected error and shows a connecting message. The outcome comes back
        // through OnFacebookLoginSuccess or OnFacebookLoginFailed.
        errorMessage.SetActive(false);
        ShowLoadingAnimation("weeklyrace_connecting_msg");
        TASingleton<FacebookManager>.Instance.Login();
        break;
      case "RefreshButton":
        RefreshLeaderboard();
        break;
      case "BackButton":
        SwitchToContestView();
        break;
      case "InviteFriendsButton":
        // DoInviteFriends is passed as the callback of the confirmation prompt.
        TASingleton<GUIObjects>.Instance.messageDialog.ShowConfirmation(
            "weeklyrace_invite_popup_title",
            "weeklyrace_invite_popup",
            DoInviteFriends
        );
        break;
      case "DoSendGiftButton":
        SendGiftDialog sendGiftDialog = gameObject.FindChild("SendGiftDialog").GetComponent<SendGiftDialog>();
        // An affordable gift is sent right away. Otherwise the selection is packed into a Gift and
        // stored under GIFT_TO_SEND_VARIABLE before the not-enough-coins dialog opens, so a later
        // ShowDialog can reopen the gift view with the same recipient and gift.
        if (sendGiftDialog.CanBuySelectedGift())
        {
          PUObject selectedPU = sendGiftDialog.GetSelectedPU();
          TASingleton<GUIObjects>.Instance.messageDialog.ShowMessage(
              selectedPU.isBad ? "weeklyrace_sending_trick_title" : "weeklyrace_sending_treat_title",
              "weeklyrace_sending_body",
              "clock",
              false,
              null,
              Localization.Localize(selectedPU.displayName),
              sendGiftDialog.GetTo().firstName);
          // The sending message is shown first. The coroutine then starts the actual send.
          StartCoroutine(DoSendGift(sendGiftDialog, selectedPU));
        }
        else
        {
          Gift gift = sendGiftDialog.PackSelectionIntoAGift();
          TASingleton<GameDirector>.Instance.ApplicationContext.SetVariable(GIFT_TO_SEND_VARIABLE, gift);
          notEnoughCoinsDialog.ShowDialog(true);
        }
        break;
    }
  }

  /// <summary>
  /// Waits until the end of the current frame so the sending message opened in OnClick is up before
  /// the send begins. The callback updates the balance only on success and reports the result in
  /// the message dialog.
  /// </summary>
  private IEnumerator DoSendGift(SendGiftDialog sendGiftDialog, PUObject selectedPU)
  {
    yield return new WaitForEndOfFrame();
    sendGiftDialog.SendSelectedGift(delegate(bool success)
        {
          string messageName;
          string messageBody;
          string messageIcon;
          if (success)
          {
            UpdateBalanceLabel();
            messageName = selectedPU.isBad ? "weeklyrace_trick" : "weeklyrace_treat";
            messageBody = "weeklyrace_sending_ok";
            messageIcon = "success_icon";
          }
          else
          {
            messageName = selectedPU.isBad ? "weeklyrace_trick" : "weeklyrace_treat";
            messageBody = "weeklyrace_sending_fail";
            messageIcon = "failed_icon";
          }
          // If the sending message is still open, its content is replaced in place; if it was
          // closed meanwhile, ShowMessage opens a new one.
          if (TASingleton<GUIObjects>.Instance.messageDialog.gameObject.activeSelf)
          {
            TASingleton<GUIObjects>.Instance.messageDialog.SetMessage(
                messageName,
                messageBody,
                messageIcon,
                null,
                Localization.Localize(selectedPU.displayName),
                sendGiftDialog.GetTo().firstName);
          }
          else
          {
            TASingleton<GUIObjects>.Instance.messageDialog.ShowMessage(messageName,
                messageBody,
                messageIcon,
                true,
                null,
                Localization.Localize(selectedPU.displayName),
                sendGiftDialog.GetTo().firstName);
          }
        });
  }

  /// <summary>
  /// GetAndClearVariable consumes the pending gift, so the gift view is resumed at most once per
  /// stored gift. With no gift, or with no loaded leaderboard to find the recipient in, it falls
  /// back to the normal table view and reloads.
  /// </summary>
  private void DoShowDialog(bool showEffect = true)
  {
    Gift gift = TASingleton<GameDirector>.Instance.ApplicationContext.GetAndClearVariable(GIFT_TO_SEND_VARIABLE) as Gift;
    if (null == gift || null == TASingleton<LeaderboardManager>.Instance.GetLeaderboard())
    {
      gameObject.FindChild("SendGiftDialog").SetActive(false);
      RefreshLeaderboard();
    }
    else
    {
      // Fills the table from the already loaded leaderboard before opening the gift view for the
      // stored recipient id.
      leaderboardSelector.DoFillTable();
      Leader leader = TASingleton<LeaderboardManager>.Instance.GetLeaderboard().FindLeaderById(gift.to);
      SwitchToGiftView(leader, gift.giftName);
    }
    base.ShowDialog(showEffect);
  }

  /// <summary>
  /// Uses the global message dialog as the loading indicator. It opens the dialog when it is hidden
  /// and only swaps the text and icon when it is already showing, so repeated calls never stack
  /// popups.
  /// </summary>
  public void ShowLoadingAnimation(string message, string icon = "clock")
  {
    if (!TASingleton<GUIObjects>.Instance.messageDialog.gameObject.activeSelf)
    {
      TASingleton<GUIObjects>.Instance.messageDialog.ShowMessage(
          "weeklyrace_weekly_race", message, icon);
    }
    else
    {
      TASingleton<GUIObjects>.Instance.messageDialog.SetMessage(
          "weeklyrace_weekly_race", message, icon);
    }
  }
  
  /// <summary>
  /// Rebuilds the goal labels so the current goal's localized template follows the active language.
  /// </summary>
  private void OnLocalize()
  {
    UpdateGoalsUI();
  }

  /// <summary>
  /// The goal at NextGoalIndex is drawn at full alpha and double scale, and the others at 0.4
  /// alpha. The current goal gets a localized template with its score; the rest get plain text such
  /// as "500 XP". It expects children GoalPanel0 up to GoalPanel{goalCount-1}.
  /// </summary>
  private void UpdateGoalsUI()
  {
    int currentGoalIndex = TASingleton<ContestManager>.Instance.NextGoalIndex;

    int goalCount = TASingleton<ContestManager>.Instance.GetGoalCount();
    GameObject goalsPanel = gameObject.FindChild("GoalsPanel");
    goalsPanel.SetActive(true);
    for (int i = 0; i < goalCount; i++)
    {
      GameObject goalPanel = goalsPanel.FindChild("GoalPanel" + i);
      bool isCurrentGoal = (currentGoalIndex == i);
      goalPanel.GetComponent<UIPanel>().alpha = isCurrentGoal ? 1 : 0.4f;
      goalPanel.transform.localScale = isCurrentGoal ? Vector3.one * 2 : Vector3.one;
      // The label's own scale is smaller on the current goal, whose panel is already drawn at
      // double size.
      goalPanel.FindChild("GoalLabel").transform.localScale = isCurrentGoal ? new Vector3(12, 12, 1) : new Vector3(16, 18, 1);
      int goalTargetScore = TASingleton<ContestManager>.Instance.goals[i].targetScore;
      if (isCurrentGoal)
      {
        C4Localization.LocalizeLabel(goalPanel.FindChild("GoalLabel").GetComponent<UILabel>(),
            "weeklyrace_current_goal",
            goalTargetScore.ToString());
      }
      else
      {
        goalPanel.FindChild("GoalLabel").GetComponent<UILabel>().text = goalTargetScore + " XP";
      }
    }
  }

  /// <summary>
  /// Recomputes the next goal from the loaded leaderboard. While the contest is active and a next
  /// goal exists, it shows that goal's prize; otherwise it shows either the contest-ended panel or
  /// the no-playing-friends message.
  /// </summary>
  private void UpdateBottomPanel()
  {
    GameObject bottomPanel = gameObject.FindChild("BottomPanel");
    GameObject inviteFriendsButton = gameObject.FindChild("InviteFriendsButton");
    GameObject noPlayingFriendsMessage = gameObject.FindChild("NoPlayingFriendsMessage");
    bottomPanel.SetActive(true);
    // The invite button stays hidden here, but its free-coins hint below is still kept current.
    inviteFriendsButton.SetActive(false);
    // The free-coins hint shows only until the player has invited friends once.
    inviteFriendsButton.FindChild("FreeCoinsText").SetActive(!TASingleton<FacebookManager>.Instance.HasAlreadyInvitedFriends());
    inviteFriendsButton.FindChild("FreeCoinsText").FindChild("CoinsValue").GetComponent<UILabel>().text =
      TASingleton<FacebookManager>.Instance.freeCoinsForInvitingFriends.ToString();
    GameObject currentGoalPanel = bottomPanel.FindChild("CurrentGoalPanel");
    GameObject currentPrizePanel = gameObject.FindChild("CurrentPrizePanel");
    GameObject contestEndedPanel = bottomPanel.FindChild("ContestEndedPanel");
    // Runs before NextGoal is read, so the goal reflects the current leaderboard.
    TASingleton<ContestManager>.Instance.UpdateNextGoal(TASingleton<LeaderboardManager>.Instance.GetLeaderboard());
    ContestGoal nextGoal = TASingleton<ContestManager>.Instance.NextGoal;
    if (TASingleton<ContestManager>.Instance.IsContestActive() && nextGoal != null)
    {
      currentPrizePanel.SetActive(true);
      contestEndedPanel.SetActive(false);
      Prize prize = nextGoal.prize;
      var prizeItems = prize.items;

      C4Localization.LocalizeLabel(currentPrizePanel.FindChild("CurrentPrizelLabel").GetComponent<UILabel>(), prize.prizeName);
      const string prizeItemObj = "PrizeItem";
      // Prize slots are children named PrizeItem followed by an integer index. Slot N shows
      // prizeItems[N] and hides when the prize has fewer items. For example, with two items,
      // PrizeItem0 and PrizeItem1 show and PrizeItem2 hides. The suffix must parse as an integer,
      // since int.Parse throws otherwise.
      int itemCount = currentPrizePanel.transform.childCount;
      for (int i = 0; i < itemCount; i++)
      {
        GameObject child = currentPrizePanel.transform.GetChild(i).gameObject;
        if (child.name.StartsWith(prizeItemObj))
        {
          int index = int.Parse(child.name.Substring(prizeItemObj.Length));
          if (index < prizeItems.Length)
          {
            child.SetActive(true);
            child.FindChild("CountLabel").GetComponent<UILabel>().text = prizeItems[index].amount.ToString();
            // The sprite name comes from the prize provider that ContestManager returns for this
            // item.
            child.FindChild("ItemImage").GetComponent<UISprite>().spriteName = 
              TASingleton<ContestManager>.Instance.GetPrizeProvider(prizeItems[index]).GetSpriteName(prizeItems[index]);
          }
          else
          {
            child.SetActive(false);
          }
        }
      }
    }
    else
    {
      currentPrizePanel.SetActive(false);
      // With no active contest, a player without playing friends sees the message with its arrow
      // hidden instead of the contest-ended panel.
      if (!TASingleton<ContestManager>.Instance.HasPlayingFriends())
      {
        noPlayingFriendsMessage.SetActive(true);
        noPlayingFriendsMessage.transform.FindChild("Arrow").gameObject.SetActive(false);
        contestEndedPanel.SetActive(false);
      }
      else
      {
        contestEndedPanel.SetActive(true);
        noPlayingFriendsMessage.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Polls once per frame until ContestManager is initialized. It then activates the grid and
  /// background and waits for the end of the frame before building the goal and bottom panels.
  /// </summary>
  private IEnumerator UpdateUI()
  {
    while (!TASingleton<ContestManager>.Instance.CheckInitialized())
    {
      yield return null;
    }

    gameObject.FindChild("GridContainer").SetActive(true);
    gameObject.FindChild("BigBG").SetActive(true);

    yield return new WaitForEndOfFrame();

    UpdateGoalsUI();
    UpdateBottomPanel();
  }

  /// <summary>
  /// Hides the content panels and the error box, then starts the half-second countdown timer. The
  /// IsInvoking check keeps a second call from adding another repeating timer.
  /// </summary>
  private void InitializeContestInfo()
  {
    HidePanels(false);
    errorMessage.SetActive(false);
    if (!IsInvoking("UpdateRemainingTime"))
    {
      InvokeRepeating("UpdateRemainingTime", 0.001f, 0.5f);
    }

    // With no active contest, asks ContestManager to refresh its contest info.
    if (!TASingleton<ContestManager>.Instance.IsContestActive())
    {
      TASingleton<ContestManager>.Instance.RefreshContestInfo(null);
    }
  }

  /// <summary>
  /// Loading needs a logged-in player; otherwise the not-connected error is shown. The load result
  /// arrives later through On_LeaderboardLoaded or On_LeaderboardLoadingFailed.
  /// </summary>
  private void RefreshLeaderboard()
  {
    if (TASingleton<FacebookManager>.Instance.IsLoggedIn())
    {
      TASingleton<LeaderboardManager>.Instance.LoadLeaderboard();
      ShowLoadingAnimation("weeklyrace_loading_race");
      Analytics.LeaderboardViewed();
      InitializeContestInfo();
    }
    else
    {
      ShowErrorMessage(null);
    }
  }

  public override void ShowDialog(bool showEffect = true)
  {
    // The reset means a contest that is already over when the dialog opens does not trigger
    // UpdateUI; only an active-to-inactive change seen while the dialog is open does.
    wasContestActiveInLastUpdate = false;
    UpdateBalanceLabel();
    // Called directly so the label is correct before the first repeating tick.
    UpdateRemainingTime();
    DoShowDialog(showEffect);
  }

  /// <summary>
  /// Formats the remaining time as days:hours:minutes:seconds. For example, 1 day 2 h 3 min 4 s
  /// gives "01:02:03:04". The 00 format pads each part to at least two digits. Before
  /// ContestManager is initialized, or once the contest is inactive, the label shows dashes.
  /// </summary>
  private void UpdateRemainingTime()
  {
    if (!TASingleton<ContestManager>.Instance.CheckInitialized())
    {
      timeLabel.text = "--:--:--:--";
      return;
    }
    if (TASingleton<ContestManager>.Instance.IsContestActive())
    {
      wasContestActiveInLastUpdate = true;
      System.TimeSpan remainingTime = TASingleton<ContestManager>.Instance.GetContestRemainingTime();
      timeLabel.text = string.Format("{0:00}:{1:00}:{2:00}:{3:00}",
          remainingTime.Days,
          remainingTime.Hours,
          remainingTime.Minutes,
          remainingTime.Seconds);
    }
    else
    {
      // First inactive tick after an active one: the panels are redrawn to show the ended state.
      if (wasContestActiveInLastUpdate)
      {
        StartCoroutine(UpdateUI());
      }
      wasContestActiveInLastUpdate = false;
      timeLabel.text = "--:--:--:--";
    }
  }

  public override void CloseDialog(bool showEffect = true)
  {
    // Drops any pending gift so the next opening starts from the table. It also hides the loading
    // message and stops the countdown timer.
    TASingleton<GameDirector>.Instance.ApplicationContext.RemoveVariable(GIFT_TO_SEND_VARIABLE);
    HideLoadingAnimation();
    CancelInvoke("UpdateRemainingTime");
    base.CloseDialog(showEffect);
  }

  /// <summary>
  /// Waits for contest data, then removes the loading message, shows the table background and
  /// refresh button, and hands off to UpdateUI for goals and prizes.
  /// </summary>
  private IEnumerator ShowContestInfo()
  {
    while (!TASingleton<ContestManager>.Instance.CheckInitialized())
    {
      yield return null;
    }

    HideLoadingAnimation();
    gameObject.FindChild("TableBG").SetActive(true);
    gameObject.FindChild("RefreshButton").SetActive(true);
    StartCoroutine(UpdateUI());
  }

  private void On_LeaderboardLoaded(Leaderboard leaderboard)
  {
    StartCoroutine(ShowContestInfo());
  }

  public void HideLoadingAnimation()
  {
    TASingleton<GUIObjects>.Instance.messageDialog.HideMessage(false);
  }

  private void On_LeaderboardLoadingFailed(string message)
  {
    // The error box replaces the panels, and the message dialog switches to a failure icon.
    ShowErrorMessage(null);
    ShowLoadingAnimation("weeklyrace_failed_connecting", "failed_icon");
  }

  public void SwitchToContestView()
  {
    // Hides the gift panel and restores the background before the contest panels are rebuilt.
    gameObject.FindChild("SendGiftDialog").SetActive(false);
    gameObject.FindChild("BigBG").SetActive(true);

    StartCoroutine(ShowContestInfo());
  }

  /// <summary>
  /// Opens the send-gift panel for a leader over the hidden background, preselecting the named
  /// power-up when one is given. InitializeContestInfo first hides the table panels and makes sure
  /// the countdown timer runs.
  /// </summary>
  public void SwitchToGiftView(Leader leader, string selectedGiftName = null)
  {
    InitializeContestInfo();

    gameObject.FindChild("BigBG").SetActive(false);
    SendGiftDialog sendGiftDialog = gameObject.FindChild("SendGiftDialog").GetComponent<SendGiftDialog>();
    sendGiftDialog.FillData(leader);
    sendGiftDialog.SetSelectedPU(selectedGiftName != null ?
        TASingleton<PUManager>.Instance.FindByName(selectedGiftName) :
        null);
    sendGiftDialog.gameObject.SetActive(true);
  }

  /// <summary>
  /// Hides the table, goal, bottom and invite content. The background is hidden too only when
  /// includeBG is true.
  /// </summary>
  public void HidePanels(bool includeBG = false)
  {
    gameObject.FindChild("GridContainer").SetActive(false);
    gameObject.FindChild("GoalsPanel").SetActive(false);
    gameObject.FindChild("TableBG").SetActive(false);
    gameObject.FindChild("BottomPanel").SetActive(false);
    gameObject.FindChild("RefreshButton").SetActive(false);
    gameObject.FindChild("InviteFriendsButton").SetActive(false);
    gameObject.FindChild("NoPlayingFriendsMessage").SetActive(false);
    if (includeBG)
    {
      gameObject.FindChild("BigBG").SetActive(false);
    }
  }

  /// <summary>
  /// Swaps the panels for the error box. A null message keeps the box's current text. The box's
  /// free-coins hint shows only while GameSettings says the player is not connected.
  /// </summary>
  private void ShowErrorMessage(string message)
  {
    HidePanels();
    if (null != message)
    {
      errorMessage.FindChild("ErrorText").GetComponent<UILabel>().text = message;
    }
    errorMessage.FindChild("FreeCoinsText").SetActive(!TASingleton<GameSettings>.Instance.ConnectedToFacebook);
    errorMessage.SetActive(true);
  }

  private void OnFacebookLoginSuccess()
  {
    UpdateBalanceLabel();
    // The refresh is deferred until IsLoggedIn is true, because RefreshLeaderboard shows the error
    // instead of loading otherwise.
    StartCoroutine(RefreshLeaderboardWhenLoggedIn());
  }

  /// <summary>
  /// Polls once per frame with no time limit.
  /// </summary>
  private IEnumerator RefreshLeaderboardWhenLoggedIn()
  {
    while (!TASingleton<FacebookManager>.Instance.IsLoggedIn())
    {
      yield return null;
    }
    RefreshLeaderboard();
  }

  private void OnFacebookLoginFailed()
  {
    ShowErrorMessage(null);
    ShowLoadingAnimation("weeklyrace_failed_connecting", "failed_icon");
  }

  /// <summary>
  /// Subscribes to the static events only while enabled, so a disabled dialog ignores login and
  /// load results. OnDisable removes each subscription.
  /// </summary>
  void OnEnable()
  {
    FacebookManager.OnFacebookLoginSuccess += OnFacebookLoginSuccess;
    FacebookManager.OnFacebookLoginFailed += OnFacebookLoginFailed;
    LeaderboardManager.On_LeaderboardLoaded += On_LeaderboardLoaded;
    LeaderboardManager.On_LeaderboardLoadingFailed += On_LeaderboardLoadingFailed;
  }

  void OnDisable()
  {
    LeaderboardManager.On_LeaderboardLoaded -= On_LeaderboardLoaded;
    LeaderboardManager.On_LeaderboardLoadingFailed -= On_LeaderboardLoadingFailed;
    FacebookManager.OnFacebookLoginSuccess -= OnFacebookLoginSuccess;
    FacebookManager.OnFacebookLoginFailed -= OnFacebookLoginFailed;
  }

  /// <summary>
  /// Repeats OnDisable's unsubscriptions. Removing a delegate that is not subscribed leaves the
  /// event unchanged.
  /// </summary>
  void OnDestroy()
  {
    LeaderboardManager.On_LeaderboardLoaded -= On_LeaderboardLoaded;
    LeaderboardManager.On_LeaderboardLoadingFailed -= On_LeaderboardLoadingFailed;
    FacebookManager.OnFacebookLoginSuccess -= OnFacebookLoginSuccess;
    FacebookManager.OnFacebookLoginFailed -= OnFacebookLoginFailed;
  }
}
