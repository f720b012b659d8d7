/*
 * Draws one leaderboard row for the Leader in leader, or an empty row when leader is null, in one
 * of two layouts. The score layout places a car icon and progress bar along the goal markers. The
 * send-gifts layout puts the score under the name and shows the gift panel. The player's own row
 * gets its own text color and enabled TweenAlpha animations. Children are found by fixed names,
 * including Target0 up to Target{goalCount-1}, so the row must contain all of them.
 */
using UnityEngine;

public class LeaderboardEntry : MonoBehaviour
{
  public SendGiftDialog sendGiftDialog;
  public LeaderboardDialog leaderboardDialog;
  public Leader leader;
  /// <summary>
  /// Text color for other players' rows.
  /// </summary>
  private static readonly Color32 DEFAULT_FG_COLOR = new Color32(0xFF, 0xFF, 0xFF, 0xFF);
  /// <summary>
  /// Text color for the player's own row, chosen in GetForegroundColor by comparing the username
  /// with GameSettings.UserId.
  /// </summary>
  private static readonly Color32 MY_FG_COLOR = new Color32(0xFF, 0xFF, 0x80, 0xFF);

  /// <summary>
  /// Score label position taken from the row in Awake. Both layouts keep its y and z and change
  /// only x.
  /// </summary>
  private Vector3 initialScorePosition;

  private void Awake()
  {
    initialScorePosition = gameObject.FindChild("ScoreLabel").transform.localPosition;
    Utility.NGUIAttachOnclick(gameObject, OnClick);
  }

  private void OnClick()
  {
  }

  /// <summary>
  /// Blanks the text, hides the row graphics and all goal markers, and nulls leader so later Show
  /// calls treat the row as empty.
  /// </summary>
  public void ClearEntry()
  {
    leader = null;
    gameObject.FindChild("PositionLabel").GetComponent<UILabel>().text = string.Empty;
    gameObject.FindChild("NameLabel").GetComponent<UILabel>().text = string.Empty;
    gameObject.FindChild("RankLabel").GetComponent<UILabel>().text = string.Empty;
    gameObject.FindChild("EntryBG").SetActive(false);
    gameObject.FindChild("RankBG").SetActive(false);
    gameObject.FindChild("Picture").SetActive(false);
    gameObject.FindChild("CarIcon").SetActive(false);
    gameObject.FindChild("Crown").SetActive(false);
    gameObject.FindChild("Progress").SetActive(false);
    gameObject.FindChild("ScoreLabel").GetComponent<UILabel>().text = string.Empty;
    int goalCount = TASingleton<ContestManager>.Instance.GetGoalCount();
    for (int i = 0; i < goalCount ; i++)
    {
      gameObject.FindChild("Target" + i).GetComponent<UISprite>().enabled = false;
    }
    gameObject.FindChild("SendGiftsPanel").SetActive(false);
  }

  public void ShowSendGiftsUI()
  {
    ShowNameAndPicture();

    bool representsUser = (leader != null);
    bool thisIsMe = representsUser && (leader.username == TASingleton<GameSettings>.Instance.UserId);

    // The gift panel appears only on other players' rows.
    gameObject.FindChild("SendGiftsPanel").SetActive(representsUser && !thisIsMe);
    UILabel scoreLabel = gameObject.FindChild("ScoreLabel").GetComponent<UILabel>();
    scoreLabel.text = representsUser ? Utility.FormatLargeNumber(leader.score) : string.Empty;
    scoreLabel.pivot = UIWidget.Pivot.Left;
    scoreLabel.color = GetForegroundColor();
    // Aligns the score with the name's x, since this layout has no progress track.
    scoreLabel.transform.localPosition = new Vector3(
        gameObject.FindChild("NameLabel").transform.localPosition.x,
        initialScorePosition.y,
        initialScorePosition.z);
    gameObject.FindChild("CarIcon").SetActive(false);
    gameObject.FindChild("Crown").SetActive(false);
    gameObject.FindChild("Progress").SetActive(false);
    int goalCount = TASingleton<ContestManager>.Instance.GetGoalCount();
    for (int i = 0; i < goalCount ; i++)
    {
      gameObject.FindChild("Target" + i).GetComponent<UISprite>().enabled = false;
    }
  }

  private void ShowNameAndPicture()
  {
    bool representsUser = (leader != null);
    bool thisIsMe = representsUser && (leader.username == TASingleton<GameSettings>.Instance.UserId);
    gameObject.FindChild("NameLabel").GetComponent<UILabel>().text =
      representsUser ? leader.playerName : string.Empty;
    gameObject.FindChild("Picture").SetActive(representsUser);

    if (representsUser)
    {
      UITexture profileImage = gameObject.FindChild("Picture").GetComponent<UITexture>();
      TASingleton<FacebookManager>.Instance.AssignPlayerPictureToTexture(leader.username, profileImage);
    }

    gameObject.FindChild("NameLabel").GetComponent<UILabel>().color = GetForegroundColor();
    // Only the player's own row animates; TweenAlpha components on other rows are turned off.
    foreach (TweenAlpha t in gameObject.GetComponentsInChildren<TweenAlpha>())
    {
      t.enabled = thisIsMe;
    }
  }

  public void ShowScoreUI()
  {
    bool representsUser = (leader != null);
    // Rows without a leader are hidden entirely in the score layout.
    gameObject.SetActive(representsUser);
    
    bool thisIsMe = representsUser && (leader.username == TASingleton<GameSettings>.Instance.UserId);

    Color32 foregroundColor = GetForegroundColor();

    gameObject.FindChild("EntryBG").SetActive(representsUser);
    gameObject.FindChild("CarIcon").SetActive(representsUser);
    // The crown needs position 1 and a positive score, so a first place with zero score shows
    // none.
    gameObject.FindChild("Crown").SetActive(representsUser && leader.position == 1 && leader.score > 0);
    gameObject.FindChild("ScoreLabel").GetComponent<UILabel>().text =
      representsUser ? Utility.FormatLargeNumber(leader.score) : string.Empty;

    gameObject.FindChild("ScoreLabel").GetComponent<UILabel>().pivot = UIWidget.Pivot.Center;
    foreach (TweenAlpha t in gameObject.GetComponentsInChildren<TweenAlpha>())
    {
      t.enabled = thisIsMe;
    }
    ShowNameAndPicture();

    gameObject.FindChild("ScoreLabel").GetComponent<UILabel>().color = foregroundColor;

    int nextGoalIndex = TASingleton<ContestManager>.Instance.NextGoalIndex;
    gameObject.FindChild("SendGiftsPanel").SetActive(representsUser && !thisIsMe); 
    UpdateProgressUI();
  }

  /// <summary>
  /// Moves the car icon along the goal markers in proportion to the leader's score and stretches
  /// the progress bar up to it. For example, with the previous goal at 100 on x 50, the next at 300
  /// on x 250 and a score of 200, the ratio is 0.5 and the icon lands on 150 before shifting left
  /// by half its width. Past the last goal it sits on the last marker. Before the first goal, the
  /// previous point is score 0 at initialX.
  /// </summary>
  private void UpdateProgressUI()
  {
    int nextGoalIndex = TASingleton<ContestManager>.Instance.NextGoalIndex;
    int goalCount = TASingleton<ContestManager>.Instance.GetGoalCount();
    for (int i = 0; i < goalCount ; i++)
    {
      // Runs before the null check, so an empty row still marks the current goal.
      gameObject.FindChild("Target" + i).GetComponent<UISprite>().enabled = (i == nextGoalIndex);
    }
    if (leader == null)
    {
      return;
    }

    GameObject carIcon = gameObject.FindChild("CarIcon");
    // The track starts one car-icon width right of the name, using localScale as the icon's size.
    float initialX = gameObject.FindChild("NameLabel").transform.localPosition.x + carIcon.transform.localScale.x;
    int nextLeaderGoalIndex = TASingleton<ContestManager>.Instance.GetNextGoalIndexForScore(leader.score);
    float playerIconX;
    if (ContestManager.ALL_GOALS_ACHIEVED == nextLeaderGoalIndex)
    {
      int lastGoalIndex = TASingleton<ContestManager>.Instance.GetGoalCount() - 1;
      playerIconX = gameObject.FindChild("Target" + lastGoalIndex).transform.localPosition.x;
    }
    else
    {
      int nextLeaderGoalScore = TASingleton<ContestManager>.Instance.GetGoal(nextLeaderGoalIndex).targetScore;
      float nextGoalIconX = gameObject.FindChild("Target" + nextLeaderGoalIndex).transform.localPosition.x;
      int previousLeaderGoalScore;
      float previousGoalIconX;
      if (0 == nextLeaderGoalIndex)
      {
        previousLeaderGoalScore = 0;
        previousGoalIconX = initialX;
      }
      else
      {
        int previousLeaderGoalIndex = nextLeaderGoalIndex - 1;
        previousLeaderGoalScore = TASingleton<ContestManager>.Instance.GetGoal(previousLeaderGoalIndex).targetScore;
        previousGoalIconX = gameObject.FindChild("Target" + previousLeaderGoalIndex).transform.localPosition.x;
      }

      float totalScoreRange = nextLeaderGoalScore - previousLeaderGoalScore;
      float scoreSinceLastGoal = leader.score - previousLeaderGoalScore;
      float scoreRatio = scoreSinceLastGoal / totalScoreRange;
      playerIconX = previousGoalIconX + scoreRatio * (nextGoalIconX - previousGoalIconX);
    }

    playerIconX -= carIcon.transform.localScale.x / 2;
    carIcon.transform.localPosition = new Vector3(
        playerIconX,
        carIcon.transform.localPosition.y,
        carIcon.transform.localPosition.z);

    Transform textLabelTransform = gameObject.FindChild("ScoreLabel").transform;
    textLabelTransform.localPosition = new Vector3(
        playerIconX,
        initialScorePosition.y,
        initialScorePosition.z);

    GameObject crown = gameObject.FindChild("Crown");
    if (crown != null)
    {
      crown.transform.localPosition = new Vector3(
          playerIconX - 2,
          crown.transform.localPosition.y,
          crown.transform.localPosition.z);
    }

    Transform progressBar = gameObject.FindChild("Progress").transform;
    
    // The bar spans from the name's x to the icon; its centre and x scale come from both ends. For
    // example, left 20 and right 150 give a centre of 85 and a width of 130.
    float left = (initialX - carIcon.transform.localScale.x);
    float right = playerIconX;
    progressBar.transform.localPosition = new Vector3((left + right)/2,
        progressBar.transform.localPosition.y,
        progressBar.transform.localPosition.z);
    progressBar.transform.localScale = new Vector3(right - left,
        progressBar.transform.localScale.y,
        progressBar.transform.localScale.z);
    progressBar.gameObject.SetActive(true);
  }

  private Color32 GetForegroundColor()
  {
    return (leader != null && leader.username == TASingleton<GameSettings>.Instance.UserId) ?
        MY_FG_COLOR :
        DEFAULT_FG_COLOR;
  }

  private void OnClick(GameObject go)
  {
    // Opens the gift view for this row's leader with no gift preselected.
    leaderboardDialog.SwitchToGiftView(leader, null);
  }
}
