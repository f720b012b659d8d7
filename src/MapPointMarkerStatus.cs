/// <summary>
/// Map marker states: current, next, completed or locked, with implicit values 0 to 3.
/// </summary>
public enum MapPointMarkerStatus {
	CURRENT_LOCATION,
	NEXT_LOCATION,
	COMPLETED,
	LOCKED
}
