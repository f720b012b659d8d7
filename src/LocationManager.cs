/*
 * Produces the player's position as a sequence of client-world points. Awake keeps one persistent
 * instance and, in static mode, uses a StaticRouteProvider as the source of lat/lon fixes. In GPS
 * movement mode, TrackLocation runs StartGPS once to seed the route and set xyoffset. After that
 * it runs UpdateCurrentLocation on each tick, projecting every fix to Mercator pixels and
 * appending it to route. GetCurrentLocation consumes the list through index, and the backlog
 * pointcnt - index slows the tracking rate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class LocationManager : TASingleton<LocationManager>
{


	public RouteEnum selRoute = RouteEnum.DEFAULT;

	public double lat = 0.0f;
	public double lon = 0.0f;
	public bool initiated = false;
	/// <summary>
	/// Set in StartGPS to the absolute pixel position minus the Unity start position;
	/// translateToClientWorld subtracts it.
	/// </summary>
	TAPoint xyoffset;
	public int index = 0;
	/// <summary>
	/// Stores TAPoints in client-world coordinates; index is the next one GetCurrentLocation
	/// returns.
	/// </summary>
	private ArrayList route;
	StaticRouteProvider provider = null;
	public bool gpsConnected;
	public MapPoint initialLocation;
	public bool gamestop = false;

	private float desiredAccuracyInMeters = 1;
	private float updateDistanceInMeters = 1f;
	private string state = "nothing";
	private string xy = "nothing";

	/// <summary>
	/// Counts points added to route, starting at 1 for the point StartService adds, so it follows
	/// route.Count while tracking runs.
	/// </summary>
	public int pointcnt = 1;
	public float rate = 1f;

	/// <summary>
	/// Work Mode can be static data or dynamic based on certain location lon and lat passed 
	/// </summary>
	public bool workStatic = true;


	//Retain this LocationManager object across scenes
	protected static bool created = false;

	/// <summary>
	/// A duplicate created by a later scene refreshes the surviving instance's state text through
	/// CheckConnected and then destroys itself.
	/// </summary>
	void Awake()
	{
		if (!created)
		{

			DontDestroyOnLoad(this.gameObject);
			created = true;
			index = 0;
			route = new ArrayList();
			gpsConnected = false;
			gamestop = false;
			if (workStatic)
			{
				provider = new StaticRouteProvider(selRoute);
				state = "Working in GPS Dummy mode";
				gpsConnected = true;
			}
			if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED)
			{
				state = "Working in Generate Route Mode";
			}
		}
		else
		{
			TASingleton<LocationManager>.Instance.CheckConnected();
			Destroy(this.gameObject);
		}
	}
	// Use this for initialization
	void Start()
	{
	}
	// Update is called once per frame
	void Update()
	{
	}

	public void Connect()
	{
		if (!workStatic)
		{

		}
		else
		{
			gpsConnected = true;
			state = "Working in GPS Dummy mode";
		}
	}
	/// <summary>
	/// GENERATED movement mode takes precedence over static mode, so this returns false even when
	/// workStatic is true.
	/// </summary>
	public bool CheckConnected()
	{
		if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED)
		{
			state = "Working in Generate Route Mode";
			return false;
		}
		if (workStatic)
		{
			state = "Working in GPS Dummy mode";
			return true;
		}
		return false;
	}

	/// <summary>
	/// In static mode, the first provider fix becomes lat/lon, is copied into GameSettings and is
	/// kept as initialLocation. In both modes, a point at (Unity_X, Unity_Y) carrying the fix is
	/// appended and xyoffset is cleared.
	/// </summary>
	public void StartService()
	{
		if (!workStatic)
		{

		}
		else
		{
			MapPoint p = GetNextLonLat();
			lon = p.alon;
			lat = p.alat;
			TASingleton<GameSettings>.Instance.LON = lon;
			TASingleton<GameSettings>.Instance.LAT = lat;
			initialLocation = p;
		}
		route.Add(new TAPoint(Convert.ToInt32(TASingleton<GameSettings>.Instance.Unity_X), Convert.ToInt32(TASingleton<GameSettings>.Instance.Unity_Y), new MapPoint(lat, lon)));
		xyoffset = new TAPoint(0, 0);
	}
	public void StartLocationMonitoring()
	{
		if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GPS)
		{
			StartCoroutine("TrackLocation");
		}
	}

	/// <summary>
	/// TrackLocation calls this once, before initiated is set. After StartService runs, the offset
	/// is chosen so the fix also lands at the start position: x = absX - (absX - Unity_X) =
	/// Unity_X, and the y offset absY + Unity_Y, after the flip in translateToClientWorld, gives
	/// Unity_Y. index then skips past the point StartService added.
	/// </summary>
	protected void StartGPS()
	{
		if (gpsConnected)
		{
			StartService();
			int absX = lonToAbsoluteX(lon);
			int absY = latToAbsoluteY(lat);
			xyoffset = new TAPoint(absX - Convert.ToInt32(TASingleton<GameSettings>.Instance.Unity_X), absY - -Convert.ToInt32(TASingleton<GameSettings>.Instance.Unity_Y));
			TAPoint point = translateToClientWorld(new TAPoint(absX, absY));
			point.SetMapLoc(new MapPoint(lat, lon));
			route.Add(point);
			index++;
			initiated = true;
			state = lat + " , " + lon;
			pointcnt++;
		}
		else
		{
			this.Connect();
		}
	}

	/// <summary>
	/// Places each later fix relative to the first. With the offset from StartGPS, x = Unity_X +
	/// (absX - firstAbsX) and y = Unity_Y - (absY - firstAbsY), so moving north raises y.
	/// </summary>
	protected void UpdateCurrentLocation()
	{
		if (!gpsConnected)
		{
			state = "Unable to determine device location";
		}
		else
		{
			double newLon = 0;
			double newLat = 0;
			if (!workStatic)
			{
			}
			else
			{
				MapPoint p = GetNextLonLat();
				newLon = p.alon;
				newLat = p.alat;
			}
			int absX = lonToAbsoluteX(newLon);
			int absY = latToAbsoluteY(newLat);
			TAPoint point = translateToClientWorld(new TAPoint(absX, absY));
			point.SetMapLoc(new MapPoint(newLat, newLon));
			route.Add(point);
			pointcnt++;

			// xy shows the point GetCurrentLocation will return next, which is not necessarily the
			// point just added.
			xy = ViewCurrentLocation().x + "," + ViewCurrentLocation().y;
		}
	}
	protected IEnumerator TrackLocation()
	{
		while (!gamestop)
		{
			// When gpsConnected is false, the loop waits one frame before checking again.
			if (!gpsConnected)
			{
				yield return null;
			}
			else
			{

				if (initiated)
				{
					UpdateCurrentLocation();
				}
				else
				{
					StartGPS();
				}
				// The wait grows with the backlog of unconsumed points; for example, pointcnt 7
				// and index 2 give 1 + 5 / 5 = 2 seconds.
				rate = (1 + (pointcnt - index) / 5f);
				yield return new WaitForSeconds(rate);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Returns route[index] and advances. Once the route is used up, it keeps returning the last
	/// point without advancing. route must hold at least one point. The point's y goes into the
	/// NavInfo location's z, and sq is the index that was used.
	/// </summary>
	public NavInfo GetCurrentLocation()
	{

		TAPoint point;
		float spd = 0f;


		int curindex = index;
		if (index < route.Count)
		{
			point = (TAPoint)route[index];
			spd = CalulateSpeed(index);
			index++;
		}
		else
		{
			point = (TAPoint)route[route.Count - 1];
			curindex = route.Count - 1;
			spd = CalulateSpeed(route.Count - 1);
		}



		NavInfo cinfo = new NavInfo(point.x, 0, spd, 0, 0);
		cinfo.location.z = point.y;

		cinfo.sq = curindex;
		return cinfo;
	}

	/// <summary>
	/// Makes the same choice as GetCurrentLocation but never advances index.
	/// </summary>
	public TAPoint ViewCurrentLocation()
	{
		TAPoint point;
		if (index < route.Count)
		{
			point = (TAPoint)route[index];

		}
		else
		{
			point = (TAPoint)route[route.Count - 1];
		}
		return point;
	}

	/// <summary>
	/// Computes Mercator pixel x at the configured zoom as TileSize·2^(zoom-1) +
	/// lon·TileSize·2^zoom/360. With TileSize 256 and zoom 1, lon 0 gives 256 and lon 180 gives
	/// 512.
	/// </summary>
	protected int lonToAbsoluteX(double lon)
	{
		return (int)Math.Round(Math.Round((TASingleton<GameSettings>.Instance.TileSize) * Math.Pow(2, TASingleton<GameSettings>.Instance.ZoomLevel - 1)) + lon * TASingleton<GameSettings>.Instance.TileSize * Math.Pow(2, TASingleton<GameSettings>.Instance.ZoomLevel) / 360);
	}

	protected int latToAbsoluteY(double lat)
	{
		double sinLat = Math.Sin(lat * Math.PI / 180);
		// Clamping sin(lat) to ±0.9999 keeps the logarithm finite near the poles.
		if (sinLat < -.9999) sinLat = -.9999;
		if (sinLat > .9999) sinLat = .9999;
		// Pixel y grows southward. Lat 0 maps to TileSize·2^(zoom-1), which is 256 at TileSize 256
		// and zoom 1, and northern latitudes give smaller values.
		return (int)Math.Round(TASingleton<GameSettings>.Instance.TileSize * Math.Pow(2, TASingleton<GameSettings>.Instance.ZoomLevel - 1) + .5 * Math.Log((1 + sinLat) / (1 - sinLat)) * -(TASingleton<GameSettings>.Instance.TileSize) * Math.Pow(2, TASingleton<GameSettings>.Instance.ZoomLevel) / (2 * Math.PI));
	}

	/// <summary>
	/// Subtracts xyoffset and flips y, so client-world y increases northward.
	/// </summary>
	public TAPoint translateToClientWorld(TAPoint location)
	{
		int pPosLeft = location.x - xyoffset.x;
		int pPosTop = -(location.y - xyoffset.y);
		return new TAPoint(pPosLeft, pPosTop);
	}

	/// <summary>
	/// Haversine great-circle distance in km on a sphere of radius 6371 km, using each point's geop
	/// latitude and longitude.
	/// </summary>
	protected float CalulateDistance(TAPoint p2, TAPoint p1)
	{
		int R = 6371; // km
		double dLat = Math.PI * (p2.geop.alat - p1.geop.alat) / 180;
		double dLon = Math.PI * (p2.geop.alon - p1.geop.alon) / 180;
		double lat1 = Math.PI * p1.geop.alat / 180;
		double lat2 = Math.PI * p2.geop.alat / 180;

		double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Sin(dLon / 2) * Math.Sin(dLon / 2) * Math.Cos(lat1) * Math.Cos(lat2);
		double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
		float d = (float)(R * c);
		return d;
	}

	/// <summary>
	/// In static mode the speed is Utility.RandomNumber(3, 15). Otherwise it is the pixels per
	/// second between route[index] and the point before it over the GPS tracking interval: 0.01 km
	/// with PixelToMeter 2 and an interval of 1 gives 5. With index 0 or a single point, it returns
	/// 1.
	/// </summary>
	protected float CalulateSpeed(int index)
	{
		if (workStatic)
		{
			return Utility.RandomNumber(3, 15);
		}
		double kmPerHour = 1;
		double pixelsPerSecond = 1;
		float distanceInKm = 0f;
		float distanceInPixels = 0f;
		float trackingInterval = TASingleton<GameSettings>.Instance.GpsTrackingFreq;
		if (route.Count > 1 && index > 0)
		{
			TAPoint cur = (TAPoint)route[index];
			TAPoint prior = (TAPoint)route[index - 1];
			distanceInKm = CalulateDistance(cur, prior);
			distanceInPixels = distanceInKm * 1000 / TASingleton<GameSettings>.Instance.PixelToMeter;
			kmPerHour = ((distanceInKm / trackingInterval) * 3600);
			pixelsPerSecond = (distanceInPixels / trackingInterval);
		}
		return (float)pixelsPerSecond;
	}


	public void OnApplicationQuit()
	{
		Stop();
	}

	/// <summary>
	/// StopCoroutine with a name stops the TrackLocation coroutine that StartLocationMonitoring
	/// started by name.
	/// </summary>
	public void Stop()
	{
		gpsConnected = false;
		StopCoroutine("TrackLocation");
	}

	MapPoint GetNextLonLat()
	{
		return provider.GetNextLonLat();
	}


	/// <summary>
	/// Empties route so the next StartGPS seeds it again, and in static mode restarts the provider
	/// for selRoute.
	/// </summary>
	public void Reset()
	{
		route = new ArrayList();
		index = 0;
		pointcnt = 1;
		initiated = false;
		initialLocation = MapPoint.DEFAULT;
		gamestop = false;
		if (workStatic)
		{
			provider = new StaticRouteProvider(selRoute);
			state = "Working in GPS Dummy mode";
			gpsConnected = true;
		}
	}
	/// <summary>
	/// Only GPS movement mode is affected; setting gamestop also ends the TrackLocation loop if it
	/// is still running.
	/// </summary>
	public void On_GameStop()
	{
		if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GPS)
		{
			initialLocation = MapPoint.DEFAULT;
			gamestop = true;
			StopCoroutine("TrackLocation");
		}
	}

	public string GetState()
	{
		return state;
	}

	public string GetXY()
	{
		return xy;
	}

	public string ViewGoegraphicInfo()
	{
		return lat + "," + lon;
	}
	public double GetLon()
	{
		return lon;

	}
	public double GetLat()
	{
		return lat;

	}

	/// <summary>
	/// Gives the number of route points that GetCurrentLocation has not consumed yet.
	/// </summary>
	public int GetSeqDiff()
	{
		return route.Count - index;
	}
    void OnEnable() {
        GameManager.On_GameStop += new GameManager.OnGameStopHandler(On_GameStop);
    }

    void OnDisable() {
        GameManager.On_GameStop -= new GameManager.OnGameStopHandler(On_GameStop);
    }

    void OnDestroy() {
        GameManager.On_GameStop -= new GameManager.OnGameStopHandler(On_GameStop);
    }
}
