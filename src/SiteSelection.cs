/*
 * Site-selection screen built on SelectionHandler, showing SiteItem cards laid out side by side
 * around the selected one, with difficulty selector buttons, campaign maps and a weather panel.
 * Awake collects the items, finds the current weather's index and restores the saved site. Start
 * attaches input, lays out the cards without animation, draws the selectors, maps and weather, and
 * only then sets initialized, so later changes animate and refresh the maps. Leaving through
 * GoBack stores site, difficulty and weather in the game's singletons and saves settings and
 * profile.
 */
using UnityEngine;


public class SiteSelection : SelectionHandler {

  private const string DIFFICULTY_SELECTOR_PREFIX = "Difficulty";

  /// <summary>
  /// False during Start's first layout, so the cards snap into place; true afterwards.
  /// </summary>
  private bool initialized = false;
  private GameObject difficultyContainer;
  private GameObject mapsContainer;
  private int selectedDifficulty;
  public UILabel commentLabel;
  public UISprite weatherSprite;
  public UILabel weatherLabel;
  public UILabel shiftLabel;
  public GameObject weatherPanel;

  private int currentWeatherIndex;

  void Awake() {
    Init();

    int i = 0;

    // If the current weather is not in weatherDefs, currentWeatherIndex keeps its default of 0.
    foreach (WeatherDef weather in WeatherGen.Instance.weatherDefs) {
        if (weather == WeatherGen.Instance.curWeather) {
            currentWeatherIndex = i;
            break;
        }

        i++;
    }

    // Returns -1 when the saved site is missing; the first site is used instead.
    int index = FindItemIndex(TASingleton<GameSettings>.Instance.SiteID);
    if (index < 0) {
      index = 0;
    }

    difficultyContainer = GameObject.Find(DIFFICULTY_SELECTOR_PREFIX);
    mapsContainer = GameObject.Find("Items");

    selectedDifficulty = TASingleton<GameSettings>.Instance.Difficulty;

    //init current index
    UpdateCurrIndex(index);
  }

  void Start() {
    StartHandler();
    UpdateSelectedItem();
    
    UpdateDifficultySelectors(DIFFICULTY_SELECTOR_PREFIX + selectedDifficulty);
    UpdateMaps();
    UpdateWeatherPanel();
    initialized = true;
  }

  protected override void UpdateSelectedItem() {
    base.UpdateSelectedItem();
    
    int currIndex = GetCurrIndex();

    for(int i = 0; i < items.Count; i++) {
      SiteItem item = items[i].GetComponent<SiteItem>();

      // Integer half of Screen.width plus half a card plus 30. Example: Screen.width 800 and card
      // width 300 give max(400+150+30, 330) = 580, so the selected card sits at x 0 and the next
      // one at 580.
      float width = Mathf.Max(Screen.width / 2 + item.GetVisualWidth() / 2f + 30, item.GetVisualWidth() + 30);

      Vector3 itemPos = new Vector3((i - currIndex) * width, 0, -5);
      // Speed is five widths per second, so a one-card move takes about 0.2 s; a speed of zero
      // makes SiteItem.MoveTo snap.
      item.MoveTo(itemPos, this.initialized ? width * 5 : 0);
    }

    if (this.initialized) {
      UpdateMaps();
    }
  }

  protected override void ApplyChanges() {
    SiteItem siteItem = GetSelectedItem().GetComponent<SiteItem>();
    // Route and site ID are stored and campaign mode started only for an available site; the
    // remaining settings are applied and saved either way.
    if (TASingleton<SiteCacheManager>.Instance.IsSiteAvailable(siteItem.name)) {
        TASingleton<GameSettings>.Instance.Route = siteItem.routeType;
        TASingleton<GameSettings>.Instance.SiteID = siteItem.name;
        TASingleton<SiteCacheManager>.Instance.StartCampainMode();
    }

    TASingleton<WeatherGen>.Instance.curWeather = TASingleton<WeatherGen>.Instance.weatherDefs[currentWeatherIndex];
    TASingleton<GameSettings>.Instance.Difficulty = selectedDifficulty;
    TASingleton<NetworkInterface>.Instance.NetMode = NetworkModeEnum.SOLO;
    TASingleton<GameSettings>.Instance.MovementMode = NavSourceEnum.GENERATED;
    TASingleton<GameSettings>.Instance.Save();
    TASingleton<TaskManager>.Instance.UpdateActiveTask();
    TASingleton<PlayerController>.Instance.SaveMyProfile();
  }

    protected override void HandleClick(string buttonName) {
        if (buttonName.StartsWith(DIFFICULTY_SELECTOR_PREFIX)) {
            // Button names carry the difficulty as a numeric suffix, so "Difficulty2" yields 2; a
            // non-numeric suffix makes int.Parse throw.
            int difficulty = int.Parse(buttonName.Substring(DIFFICULTY_SELECTOR_PREFIX.Length));
            UpdateDifficulty(difficulty, buttonName);
        }
    }

    private void UpdateDifficulty(int difficulty, string goName) {
        selectedDifficulty = difficulty;
        TASingleton<LevelManager>.Instance.UpdateCurrentLevel();
        UpdateDifficultySelectors(goName);
        UpdateMaps();
    }

    private void UpdateDifficultySelectors(string selectedGoName) {
        // Skipped when the Difficulty container is missing or inactive. The selected child hides
        // its Dimmer and shows its Text at full alpha; every other child shows its Dimmer and has
        // its text set to alpha 0.5.
        if (difficultyContainer != null && difficultyContainer.activeSelf) {
            int len = difficultyContainer.transform.childCount;
            for (int i = 0; i < len; i++) {
                GameObject child = difficultyContainer.transform.GetChild(i).gameObject;
                bool active = child.name == selectedGoName;
                child.FindChild("Dimmer").SetActive(!active);
                UILabel label = child.FindChild("Text").GetComponent<UILabel>();
                Color c = label.color;
                c.a = active ? 1f : 0.5f;
                child.FindChild("Text").GetComponent<UILabel>().color = c;
            }
        }
    }

    private void UpdateMaps() {
        int cnt = mapsContainer.transform.childCount;
        // The next task for the chosen difficulty and selected site sets the stage shown on every
        // map; with no next task, every marker shows as completed.
        Task nextTask = TASingleton<TaskManager>.Instance.GetNextTask(selectedDifficulty, GetSelectedItem().GetComponent<SiteItem>().name);
        for (int i = 0; i < cnt; i++) {
            SiteMap map = mapsContainer.transform.GetChild(i).GetComponent<SiteMap>();  
            if (nextTask != null) {
                map.currStage = nextTask.GetLevel();
            } else {
                map.currStage = SiteMap.ALL_ACHIEVED_STAGE;
            }           
            map.currDifficulty = selectedDifficulty;
            map.UpdateMarkers();
        }
    }

    public static string GetWeatherSpriteName(WeatherDef weatherDef) {
        string timeStr = string.Empty;
        switch (weatherDef.time) {
            case TimeofDay.DAY:
                timeStr = "day";
                
                break;
            case TimeofDay.EVENING:
                timeStr = "evening";
                break;
            case TimeofDay.NIGHT:
                timeStr = "night";
                break;
        }

        string weatherStr = "clear";
        switch (weatherDef.clouds) {
            case WeatherClouds.CLEAR:
                weatherStr = "clear";

                break;
            case WeatherClouds.CLOUDY:
                // For CLOUDY the season picks the suffix, and any other case keeps "clear".
                // Example: EVENING with CLOUDY and WINTER_SNOW gives "evening_snow", while DAY
                // with CLEAR gives "day_clear".
                if (weatherDef.season == WeatherSeason.WINTER) {
                    weatherStr = "cloudy";
                } else if (weatherDef.season == WeatherSeason.WINTER_RAIN) {
                    weatherStr = "rain";
                } else if (weatherDef.season == WeatherSeason.WINTER_SNOW) {
                    weatherStr = "snow";
                }
                break;
        }

        return timeStr + "_" + weatherStr;
    }

    private void UpdateWeatherPanel() {
        WeatherDef weatherDef = WeatherGen.Instance.weatherDefs[currentWeatherIndex];
        weatherSprite.spriteName = GetWeatherSpriteName(weatherDef);
        weatherLabel.LocalizeLabel(weatherDef.displayName);
        // Night and evening show a bracketed shift label; any other time of day hides it.
        switch (weatherDef.time) {
            case TimeofDay.NIGHT:
                shiftLabel.LocalizeLabelwithPrefix("sites_night_shift", "[", "]");
                NGUITools.SetActive(shiftLabel.gameObject, true);
                break;
            case TimeofDay.EVENING:
                shiftLabel.LocalizeLabelwithPrefix("sites_evening_shift", "[", "]");
                NGUITools.SetActive(shiftLabel.gameObject, true);
                break;
            default:
                NGUITools.SetActive(shiftLabel.gameObject, false);
                break;
        }
    }
}
