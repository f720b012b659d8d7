/// <summary>
/// Traffic light states with implicit values: RED 0, GREEN 1, YELLOW 2.
/// </summary>
public enum TrafficLightState
{
	RED,
	GREEN,
	YELLOW
}
