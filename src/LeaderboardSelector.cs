/*
 * Acts as one tab in a group of sibling selectors, each bound through source to one leaderboard
 * ranking (score, distance or enemies). Clicking a tab selects it, dims its siblings and fills the
 * shared table with its ranking. If no leaderboard is loaded yet, it requests one and clears the
 * table; the load event then refills the table for the selected tab only. Filling waits until
 * ContestManager is initialized.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LeaderboardSelector : MonoBehaviour
{
  public LeaderboardTableSource source;
  public LeaderboardTable table;
  public bool isSelected;

  void Start ()
  {
    UpdateUI();
  }

  void Update ()
  {
  }

  private void SelectMeAndDeselectOthers()
  {
    SetSelected(true);
    // Deselects each sibling that has a selector; other children of the parent are skipped.
    for (int i = 0, children = transform.parent.childCount; i < children; i++)
    {
      LeaderboardSelector other = transform.parent.GetChild(i).GetComponent<LeaderboardSelector>();
      if (other != null && other != this)
      {
        other.SetSelected(false);
      }
    }
  }
  
  private void OnClick()
  {
    SelectMeAndDeselectOthers();
  }

  private IList<Leader> GetLeaders()
  {
    Leaderboard leaderboard = TASingleton<LeaderboardManager>.Instance.GetLeaderboard();
    // With no leaderboard loaded, the table gets an empty list pre-sized to its maximum entry
    // count.
    if (leaderboard == null)
    {
      return new List<Leader>(table.maxEntryCount);
    }
    switch (source)
    {
      case LeaderboardTableSource.SCORE:
        return leaderboard.ScoreLeaders;
      case LeaderboardTableSource.DISTANCE:
        return leaderboard.DistanceLeaders;
      case LeaderboardTableSource.ENEMIES:
        return leaderboard.EnemyLeaders;
    }
    return null;
  }

  public void SetSelected(bool selected)
  {
    isSelected = selected;
    UpdateUI();
    if (selected)
    {
      FillTable();
    }
  }
  
  private void UpdateUI()
  {
    // White for the selected tab, grey for the others.
    gameObject.FindChild("SelectorLabel").GetComponent<UILabel>().color = isSelected ?
        new Color32(0xFF, 0xFF, 0xFF, 0xFF) :
        new Color32(0x80, 0x80, 0x80, 0xFF);
  }

  private IEnumerator FillTableWhenContestInfoReady()
  {
    while (!TASingleton<ContestManager>.Instance.CheckInitialized())
    {
      yield return null;
    }

    // Activates the table's container if it is hidden, so the filled rows can be seen.
    if (!table.transform.parent.gameObject.activeSelf)
    {
      table.transform.parent.gameObject.SetActive(true);
    }
    DoFillTable();
  }

  public void DoFillTable()
  {
    table.FillTable(GetLeaders());
  }

  private void FillTable()
  {
    Leaderboard leaderboard = TASingleton<LeaderboardManager>.Instance.GetLeaderboard();
    // Requests a load and clears the table. On_LeaderboardLoaded calls back into FillTable once
    // the data arrives.
    if (leaderboard == null)
    {
      TASingleton<LeaderboardManager>.Instance.LoadLeaderboard();
      table.ClearTable();
      return;
    }
    StartCoroutine(FillTableWhenContestInfoReady());
  }

  void OnEnable()
  {
    LeaderboardManager.On_LeaderboardLoaded += On_LeaderboardLoaded;
  }

  void OnDisable()
  {
    LeaderboardManager.On_LeaderboardLoaded -= On_LeaderboardLoaded;
  }


  void OnDestroy()
  {
    LeaderboardManager.On_LeaderboardLoaded -= On_LeaderboardLoaded;
  }

  private void On_LeaderboardLoaded(Leaderboard leaderboard)
  {
    // Only the selected tab refills, so tabs sharing the table do not overwrite each other.
    if (isSelected)
    {
      FillTable();
    }
  }
}
