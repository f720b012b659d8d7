/// <summary>
/// Holds a latitude and longitude pair; the constructor takes latitude first.
/// </summary>
public class LatLonLocation {

	public double lon;
	public double lat;

	public LatLonLocation(double _lat, double _lon) {
		lon = _lon;
		lat = _lat;
	}
}
