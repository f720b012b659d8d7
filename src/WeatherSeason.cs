/// <summary>
/// Seasons: summer, plain winter, rainy winter and snowy winter, with values 0 to 3.
/// </summary>
public enum WeatherSeason { 
	SUMMER,
    WINTER,
    WINTER_RAIN,
    WINTER_SNOW
}
