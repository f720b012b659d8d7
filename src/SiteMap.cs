/*
 * Shows campaign progress on a map by giving each child MapPointMarker a status derived from
 * currStage and currDifficulty, plus a localized day label. Awake seeds these values from
 * LevelManager and GameSettings, but SiteSelection may overwrite currStage and currDifficulty and
 * call UpdateMarkers directly. Update also refreshes whenever currStage differs from the stage of
 * the last refresh it made.
 */
using UnityEngine;

public class SiteMap : MonoBehaviour {

  /// <summary>
  /// Larger than any marker index, so every marker counts as completed.
  /// </summary>
  public const int ALL_ACHIEVED_STAGE = int.MaxValue;

  public int currDay;
  public int currStage = 3;
  public int currDifficulty;
  private MapPointMarker[] markers;
  /// <summary>
  /// Starts at -1, so the first Update refreshes again after Start.
  /// </summary>
  private int lastUpdateStage = -1; // for performance: markers are updated only when currStage is changed
  private GameObject carMarker;
  private GameObject dayLabel;

  void Awake() {
    // Passing true also collects markers on inactive objects.
    markers = GetComponentsInChildren<MapPointMarker>(true);
    carMarker = transform.gameObject.FindChild("CarMarker");
    dayLabel = transform.gameObject.FindChild("DayLabel");

    currStage = TASingleton<LevelManager>.Instance.GetCurrentLevel();
    currDay = TASingleton<LevelManager>.Instance.GetCurrentRound();
    currDifficulty = TASingleton<GameSettings>.Instance.Difficulty;
  }

  void Start() {
    UpdateMarkers();
  }

  void Update() {
    if (lastUpdateStage != currStage) {
      UpdateMarkers();
      lastUpdateStage = currStage;
    }
  }

  private MapPointMarker FindMarkerByIndex(int index) {
    MapPointMarker marker = null;

    foreach(MapPointMarker m in markers) {
      if (m.GetPointIndex() == index) {
        marker = m;
        break;
      }
    }

    return marker;
  }

  public void UpdateMarkers() {
    if (dayLabel != null) {
      dayLabel.GetComponent<UILabel>().LocalizeLabel("sites_day_x", currDay.ToString());
    }

    foreach(MapPointMarker m in this.markers) {
      int markerIdx = m.GetPointIndex();

      // Example with currStage 3: markers 0 to 2 are completed, 3 is current, 4 is next, and 5 and
      // up are locked.
      if (markerIdx < currStage) {
        m.SetStatus(MapPointMarkerStatus.COMPLETED, currDifficulty);
      } else if (markerIdx == currStage) {
        m.SetStatus(MapPointMarkerStatus.CURRENT_LOCATION, currDifficulty);
      } else if (markerIdx == currStage + 1) {
        m.SetStatus(MapPointMarkerStatus.NEXT_LOCATION, currDifficulty);
      } else {
        m.SetStatus(MapPointMarkerStatus.LOCKED, currDifficulty);
      }
  }

}
}
