/*
 * Moves a vehicle along either a generated route graph or live location data, and reports the
 * distance, speed and progress as it goes. In generated mode, PrepareNavigation loads the raw
 * points and current stage from caches, measures the stage, places a flag at its end and seeds a
 * sequence of start, turn and end point IDs. Each GetNextPoint call then steps through a
 * three-point turn path built by CreateTurnPath, choosing each next branch at random from the turn
 * point's links. In location mode, GetNextPoint takes the current location instead. Both modes
 * share lastPoint and totalDistance, and a game-stop event freezes all updates until
 * RunAfterRestartGameScene clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stage of a route, given by its ID and the raw-point indices where it starts and ends; both
/// display names are optional.
/// </summary>
public class RouteStage
{
	public int stageId;
	public int startPointId;
	public int endPointId;
	public String targetDisplayName = null;
	public String startDisplayName = null;
	
	public RouteStage(int stageId, int startPointId, int endPointId, String itdisplayName=null, String isdisplayName=null)
	{
		this.stageId = stageId;
		this.startPointId = startPointId;
		this.endPointId = endPointId;
		this.targetDisplayName = itdisplayName;
		this.startDisplayName = isdisplayName;
	}
	
	public override String ToString()
	{
		String str = "[RouteStage]";
		str += " # "+this.stageId+" # "+this.startPointId+" # "+this.endPointId+" # "+this.startDisplayName+"#"+this.targetDisplayName;
		return str;
	}
}

public class NavRoute
{
	public NavLoc[] route;
	public RouteTravelType travelType = RouteTravelType.BACK_AND_FORTH;
	public float defaultSpeed = 80;
}

/*
 * NavInfo
 */
public class NavInfo
{	
	public Vector3 location;
	public float speed;
	public float stopTime;
	public float angle;
	public int sq;
	public bool isStageEnd; //santa route only: true for the point where the stage ends
	public Vector3 roadPoint; // = this.location as long as MovementSource == GENERATED
	public DirectionalSegment segment;
	
	/// <summary>
	/// Places the point in the XY plane with z = 0 and marks it as not a stage end; roadPoint and
	/// segment keep their defaults.
	/// </summary>
	public NavInfo(float x, float y, float speed, float stopTime, float angle)
	{
		this.location = new Vector3(x, y, 0);
		this.speed = speed;
		this.stopTime = stopTime;
		this.angle = angle;
		this.isStageEnd = false;
	}
}

/// <summary>
/// A thin wrapper over a List; GetPoint throws ArgumentOutOfRangeException for an index outside
/// 0..Size()-1.
/// </summary>
public class NavInfoList
	{
		private List <NavInfo> points = new List<NavInfo>();

		public NavInfoList()
		{

		}

		public void AddPoint (NavInfo navInfo)
		{
			points.Add(navInfo);
		}

		public void Clear ()
		{
			points.Clear();
		}

		public NavInfo GetPoint(int index)
		{
			return points[index];
		}

		public int Size()
		{
			return points.Count;
		}

	}

/// <summary>
/// A singleton component whose events are static, so subscribers need no instance. Each event is
/// invoked directly, so it must have a handler attached before any path that raises it runs.
/// </summary>
public class Navigator : TASingleton<Navigator>
{

	public delegate void OnStartNavigationHandler();
	public static event OnStartNavigationHandler On_StartNavigation;

	public delegate void OnPreNavigationHandler(Vector3 moveTo, float angle);
	public static event OnPreNavigationHandler On_PreNavigation;

	public delegate void OnPostSpeedHandler(float speed);
	public static event OnPostSpeedHandler On_PostSpeed;

	public delegate void OnPostDistanceHandler(float dist);
	public static event OnPostDistanceHandler On_PostDistance;

	private const int MIN_STOP_TIME = 2;
	private const int MAX_STOP_TIME = 10;

	Vector3 lastPoint = Vector3.zero;
	/// <summary>
	/// SaveSequence removes the oldest entry only when there are more than 8. For example, at 9
	/// entries it removes one and adds one, so the history settles at 9.
	/// </summary>
	private LinkedList<Vector3> routeHistory = new LinkedList<Vector3>(); //bounded queue operating as a sliding window of fixed length
	/// <summary>
	/// The raw index of the turn point currently being approached. Reset methods set it to -1,
	/// which makes GetNextPoints return null until a sequence is prepared.
	/// </summary>
	public int nextPointID = 0;

	public NavSourceEnum navSource = NavSourceEnum.GENERATED;
	public bool showIndicators = false;

	public GameObject trackMarkerPrefab;
	public GameObject trackMarkerLabel;

	private float lastAngle;

	private Sequence curSequence;
	
	public RouteEnum route;
	private NavLoc[] RawPoints;

	/// <summary>
	/// The position within the three-point turn path that is reported as the stage end when the
	/// turn point is the stage's end point.
	/// </summary>
	private int stageEndTurnPathID = 0; //index where to stop at the end of a stage
	private int pointcnt = 1;

	private RouteStage curStage;
	/// <summary>
	/// The stage length in kilometres, from CalcStageTotalDistance.
	/// </summary>
	public float curStageTotalDistance;

	public GameObject stageEndFlagPrefab;
	public GameObject stageEndFlag;

	private bool gamestop = false;
	/// <summary>
	/// The kilometres travelled since the last reset, built up step by step in GetNextPoint.
	/// </summary>
	private float totalDistance;
	
	float timeSampleIndicator = 0f;
	float lastRegisteredSpeed = 0f;

	
	public float speed;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () {
		route = (RouteEnum) TASingleton<GameSettings>.Instance.Route;
		totalDistance = 0;
		lastRegisteredSpeed = 0;
		lastAngle = 0;
	}

	public RouteStage GetCurrentStage()
	{
		return this.curStage;
	}

	/// <summary>
	/// Sums the map distances of consecutive raw points from startPointId to endPointId and
	/// converts metres to kilometres. For example, stage 3..5 adds segments 3-4 and 4-5. Indices
	/// past the array clamp to the last point and add zero-length segments.
	/// </summary>
	private float CalcStageTotalDistance()
	{
		if (curStage == null)
			return 0;

		double totalDist = 0;

		int lastId = curStage.startPointId;
		for (int i=curStage.startPointId+1; i <=curStage.endPointId; i++)
		{
			Vector3 p1 = GetRawPoint(lastId).loc;
			Vector3 p2 = GetRawPoint(i).loc;
			totalDist += MapUtils.distanceInMeters(p1, p2, TASingleton<SiteCacheManager>.Instance.offsetxy, 256, 18);
			lastId = i;
		}
		return (float)totalDist/1000;
	}

	/// <summary>
	/// Clears the stop flag and the counters so that GetNextPoint advances again. RawPoints,
	/// curStage and curSequence are kept until PrepareNavigation rebuilds them.
	/// </summary>
	public void RunAfterRestartGameScene ()
	{
		this.gamestop = false;
		
		this.totalDistance = 0;
		this.timeSampleIndicator = 0f;
		this.lastRegisteredSpeed = 0f;
		
		this.pointcnt = 1;
		this.nextPointID = -1;
		
		if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED) {
			route = (RouteEnum) TASingleton<GameSettings>.Instance.Route;
		}
	}

	/// <summary>
	/// In generated mode, drawing indicators reads RawPoints, so the route must already be loaded.
	/// In location mode, seeding lastPoint with the current location keeps the first distance step
	/// from being measured from the origin.
	/// </summary>
	public void Init4GameScene ()
	{
		this.totalDistance = 0f;
		this.pointcnt = 1;
		this.nextPointID = -1;

		if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED) {
			route = (RouteEnum) TASingleton<GameSettings>.Instance.Route;
			if (showIndicators)
				this.DrawIndicators ();
		}
		else
		{
			lastPoint = TASingleton<LocationManager>.Instance.GetCurrentLocation().location;
		}
	}

	// Update is called once per frame
	void Update () {

	}
	

	/// <summary>
	/// Clamps only the high end: an index past the array returns the last point, while a negative
	/// index throws.
	/// </summary>
	private NavLoc GetRawPoint(int index)
	{
		return (index < RawPoints.Length) ? RawPoints[index] : RawPoints[RawPoints.Length-1];
	}

	public Vector3 GetLastPoint()
	{
		return this.lastPoint;
	}
	
	/// <summary>
	/// Rounds the corner at reachPointID with three points: one pulled back along the incoming leg,
	/// a corner point and one pushed out along the outgoing leg. A leg longer than 90 units gives
	/// an offset of 40; a shorter leg gives one eighth of its length, for example 80 gives 10.
	/// </summary>
	public List<Vector3> CreateTurnPath( int curPointID, int reachPointID, int turnPointID )
	{
		Vector3 turnPoint = Vector3.zero;
		List<Vector3> availableTurningPoints = new List<Vector3>();
		Vector3 p1p2 = GetRawPoint(turnPointID).loc - GetRawPoint(reachPointID).loc;
		Vector3 p2p3 = GetRawPoint(reachPointID).loc - GetRawPoint(curPointID).loc;
		Vector3 v2P2, v2P3;

		if(p1p2.magnitude>90)
		{
			v2P2 = Vector3.ClampMagnitude(p1p2, 40);
		}
		else
		{
			v2P2 = p1p2 / 8 ;
		}
		
		if(p2p3.magnitude > 90)
		{
			v2P3 = Vector3.ClampMagnitude(p2p3, 40);
		}
		else
		{
			v2P3 = p2p3 / 8 ;
		}
		
		Vector3 p2p2 = GetRawPoint(reachPointID).loc + v2P2;
		Vector3 p3p3 = GetRawPoint(reachPointID).loc - v2P3;
		
		Vector3 offsetMidpoint = (p3p3 + p2p2) / 2;
		// The corner point lies three quarters of the way from the raw corner toward the midpoint
		// of the two offset points, which cuts inside the turn.
		turnPoint = GetRawPoint(reachPointID).loc + (offsetMidpoint - GetRawPoint(reachPointID).loc)* 3 / 4;

		availableTurningPoints.Add(p3p3);
		availableTurningPoints.Add(turnPoint);
		availableTurningPoints.Add(p2p2);

		return availableTurningPoints;
	}

	/// <summary>
	/// Seeds the turn point with pointID and picks its first neighbour with -1, so any link may be
	/// chosen. PrepareNextSequence then shifts the window to start = pointID. Setting
	/// turnPathPointID to -1 lets the first GetNextPoint increment it to 0, and the vehicle is
	/// placed at turnPath[0] facing turnPath[1].
	/// </summary>
	private void StartGeneratedNavigation(int pointID)
	{
		this.curSequence.turnPointID = pointID;
		this.curSequence.endPointID = GetNextRandomTurnPoint(-1, pointID);
		this.curSequence.endPointID = curSequence.endPointID;
		
		PrepareNextSequence();
		
		this.curSequence.turnPathPointID = -1;
		
		Pre_Navigation( this.curSequence.turnPath[0], GetAngle(this.curSequence.turnPath[0], this.curSequence.turnPath[1]));
	}

	/// <summary>
	/// Setting lastPoint here makes the first step's distance and angle measure from the start
	/// point.
	/// </summary>
	private void Pre_Navigation(Vector3 startPoint, float angle)
	{
		lastPoint = startPoint;
		SaveSequence(lastPoint);
		On_PreNavigation(lastPoint, angle);
	}

	/// <summary>
	/// A coroutine that waits 4 scaled seconds, then raises On_StartNavigation.
	/// </summary>
	public IEnumerator StartMoving() 
	{
		yield return new WaitForSeconds(4);
		On_StartNavigation();
	}

	/// <summary>
	/// Slides the window so that start takes the old turn and turn takes the old end, then picks a
	/// new end that avoids going back to start where the links allow. This requires curStage to be
	/// set, because the stage-end test reads it.
	/// </summary>
	private void PrepareNextSequence ()
	{
		this.curSequence.startPointID = this.curSequence.turnPointID;
		this.curSequence.turnPointID = this.curSequence.endPointID;
		this.nextPointID = curSequence.endPointID;
		this.curSequence.endPointID = GetNextRandomTurnPoint(this.curSequence.startPointID, this.curSequence.turnPointID);

		this.curSequence.turnPath = CreateTurnPath(this.curSequence.startPointID, this.curSequence.turnPointID, this.curSequence.endPointID);
		this.curSequence.turnPathPointID = 0;
		
		this.curSequence.isStageEnd = (this.curSequence.turnPointID == this.curStage.endPointId);
	}

	private void SaveSequence(Vector3 pos)
	{
		if (routeHistory.Count > 8)
			routeHistory.RemoveFirst();
		routeHistory.AddLast(new LinkedListNode<Vector3>(pos));
	}

	public LinkedList<Vector3> GetRouteHistory()
	{
		return this.routeHistory;
	}

	public float GetDistancePassed()
	{
		return this.totalDistance;
	}
	
	public float GetStageTotalDistance()
	{
		return this.curStageTotalDistance;
	}
	
	/// <summary>
	/// This can go negative once the stage is exceeded; UpdateCarProgressUI clamps it to 0.
	/// </summary>
	public float GetRemainingStageDistance()
	{
		return this.curStageTotalDistance - this.totalDistance;
	}

	/// <summary>
	/// Walks the raw points from nextPointID, adding straight scene distances until minimalDistance
	/// is reached or the array ends, and returns the last point visited. For example, with the car
	/// at (0,0), points (0,30) and (0,60) and a minimum of 50, it adds 30 and then 60 and returns
	/// (0,60). If no point is visited, the given location comes back unchanged.
	/// </summary>
	public Vector3 GetNextFuturePoint(Vector3 currentCarLocation, float minimalDistance)
	{
		Vector3 distanceVector = currentCarLocation;
		Vector3 futurePoint = distanceVector;
		
		int futurePointIndex = this.nextPointID;
		
		float distAccumulator = 0; 
		while(distAccumulator < minimalDistance && futurePointIndex < RawPoints.Length)
		{
			futurePoint = RawPoints[futurePointIndex].loc;
			distAccumulator += Vector3.Distance(distanceVector, futurePoint);
			futurePointIndex++;
			distanceVector = futurePoint;
		}
		
		return futurePoint;
	}
	
	/// <summary>
	/// Returns up to count points, fewer near the end of the array. For example, nextPointID 8,
	/// count 5 and length 10 give indices 8 and 9.
	/// </summary>
	public ICollection<Vector3> GetNextPoints(int count)
	{
		if(this.nextPointID < 0 || this.nextPointID >= this.RawPoints.Length)
			return null;
		
		List<Vector3> nextPointsList = new List<Vector3>();
		
		for(int index = this.nextPointID, end = Mathf.Min(this.nextPointID + count, this.RawPoints.Length); index < end; ++index)
		{
			nextPointsList.Add(RawPoints[index].loc);
		}
		
		return nextPointsList;
	}
	
	/// <summary>
	/// Shows 0 km remaining and a full progress bar.
	/// </summary>
	public void DestinationReached ()
	{
		this.UpdateCarProgressUI(0, 1);
	}
	
	private void UpdateCarProgressUI()
	{
		this.UpdateCarProgressUI(Mathf.Max(this.GetRemainingStageDistance(), 0f),
		                         Mathf.Min(this.totalDistance/this.curStageTotalDistance, 1));
	}
	
	private void UpdateCarProgressUI(float remainingDistance, float percentagePassed)
	{
		// Formats to one decimal, for example 3.27 becomes "3.3 KM".
		string distanceLeft = remainingDistance.ToString("f1") + " KM";
		
		TASingleton<GUIProxy>.Instance.UpdateCarProgress(percentagePassed, distanceLeft); 
	}
	
	/// <summary>
	/// Only solo, host and no-server modes advance the route. In other network modes the returned
	/// point keeps its zero fields, and its location is still recorded in the history and as
	/// lastPoint.
	/// </summary>
	public NavInfo GetNextPoint()
	{
		NavInfo npt = null;
		npt = new NavInfo (0f, 0f, 0f, 0f, 0f);
		
		if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED)
		{
			if (!this.gamestop)
			{
				if ((TASingleton<NetworkInterface>.Instance.NetMode == NetworkModeEnum.SOLO) || 
            			TASingleton<NetworkInterface>.Instance.NetMode == NetworkModeEnum.HOST || 
            			TASingleton<NetworkInterface>.Instance.NetMode == NetworkModeEnum.NOSERVER)
				{
					// Once the index passes the three-point path, a new sequence is built and the
					// index restarts at 0.
					curSequence.turnPathPointID++;
					if(curSequence.turnPathPointID >= curSequence.turnPath.Count)
						PrepareNextSequence();

					npt.location = this.curSequence.turnPath[this.curSequence.turnPathPointID];
					// Only the configured turn-path index at the stage's end point is flagged.
					npt.isStageEnd = (this.curSequence.isStageEnd && this.curSequence.turnPathPointID==this.stageEndTurnPathID);
					npt.speed = GetSpeed(lastPoint, npt.location);
					npt.angle = GetAngle(lastPoint, npt.location);
					// Uses the same MapUtils arguments as CalcStageTotalDistance, so the progress
					// and the stage total share kilometre units.
					float addOnDistance = (float)MapUtils.distanceInMeters(this.lastPoint, npt.location, TASingleton<SiteCacheManager>.Instance.offsetxy, 256, 18)/1000;
					this.totalDistance += addOnDistance;
				
					PostTotalDistance(addOnDistance);

					UpdateCarProgressUI();
					
					// Random.Range(0, 5) yields 0..4, a 1-in-5 chance, and the stop applies only
					// at a junction. The integer range excludes its maximum, so the stop lasts
					// 2..9 seconds.
					if (UnityEngine.Random.Range(0, 5) == 0 && IsJunction())
					{
						npt.stopTime = UnityEngine.Random.Range(MIN_STOP_TIME, MAX_STOP_TIME);
					} else {
						npt.stopTime = 0;
					}
				}
			
				SaveSequence(npt.location);
				this.lastPoint = npt.location;
			}
		}
		else
		{
			if (!this.gamestop)
			{
				// The location source's speed is passed on as it is. The angle comes from the
				// previous point, and lastAngle is kept so GetAngle can reuse it when there is no
				// movement.
				npt = TASingleton<LocationManager>.Instance.GetCurrentLocation();
				float addOnDistance = (float)MapUtils.distanceInMeters(this.lastPoint, npt.location, TASingleton<SiteCacheManager>.Instance.offsetxy, 256, 18)/1000;
				this.totalDistance += addOnDistance;
				
				this.PostTotalDistance(addOnDistance);
				
				npt.angle = GetAngle(this.lastPoint, npt.location);
				this.lastPoint = npt.location;
				lastAngle = npt.angle;
			
				float distance = npt.speed * TASingleton<GameSettings>.Instance.GpsTrackingFreq; // calc meters per second
			    float pixels = distance / 1000 * TASingleton<GameSettings>.Instance.PixelToMeter;
			    float spi = pixels / TASingleton<GameSettings>.Instance.GpsTrackingFreq * 3600;

				lastRegisteredSpeed = npt.speed;
				On_PostSpeed(npt.speed);
			}
		}

		return npt;
	}

	/// <summary>
	/// Returns 8 times the location manager's sequence difference while generated movement is
	/// running and not static; otherwise it returns 1.
	/// </summary>
	public int SpeedMutilplier()
	{
		if (!TASingleton<LocationManager>.Instance.workStatic && TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED && !gamestop) 
		{
			return 8 * TASingleton<LocationManager>.Instance.GetSeqDiff();
		}
		return 1;
	}
	
	/// <summary>
	/// Rotates the flag to look along the last leg into the end point, so pointId must be at least
	/// 1.
	/// </summary>
	private void PutEndOfStageFlag(int pointId)
	{
		Vector3 endPoint = GetRawPoint(pointId).loc;
		Vector3 pointBeforeEnd = GetRawPoint(pointId-1).loc;

		GameObject endFlag = Utility.NewInstance(this.stageEndFlagPrefab, endPoint);
		endFlag.name = "End of stage flag";

		endFlag.transform.rotation = Quaternion.LookRotation(endPoint - pointBeforeEnd);
		
		this.stageEndFlag = endFlag;
	}

	public void HideEndOfStageFlag()
	{
		if(this.stageEndFlag != null)
			this.stageEndFlag.SetActive(false);
	}
	
	/// <summary>
	/// Client mode only starts the delayed movement. Otherwise, generated mode loads the route only
	/// if the cache holds it, and the stage must be set before its distance and flag are computed.
	/// The progress UI is updated in every case.
	/// </summary>
	public void PrepareNavigation ()
	{
		TASingleton<CollectableManager>.Instance.registerColletable ("DISTANCE", 0);

		if(TASingleton<NetworkInterface>.Instance.NetMode != NetworkModeEnum.CLIENT)
		{
			if (TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GENERATED) 
			{
				if(TASingleton<SiteCacheManager>.Instance.ContainsKey(route))
				{
					RouteDef rt = TASingleton<SiteCacheManager>.Instance.GetRouteDefById(route);
					this.RawPoints = rt.route;

					var stageNumber = TASingleton<LevelManager>.Instance.GetCurrentLevel();
					this.curStage = rt.GetStageByLevel(stageNumber);
					
					stageEndTurnPathID = TASingleton<LevelManager>.Instance.GetCurrentLevelProfile().stageEndTurnPathIndex;
					
					curStageTotalDistance = CalcStageTotalDistance();
					PutEndOfStageFlag(curStage.endPointId);
					
					this.StartGeneratedNavigation(curStage.startPointId);
				}
			}
			else
			{
				NavInfo points = TASingleton<LocationManager>.Instance.GetCurrentLocation();
				
				StartCoroutine(StartMoving());
			}
		} else {
			StartCoroutine(StartMoving());
		}

		this.UpdateCarProgressUI();
		
	}
	
	void StartNavigate ()
	{
		StartGeneratedNavigation( 0 );
	}

	
	/// <summary>
	/// Ignores both points: it posts a per-tick pixel speed but returns the configured KPH. For
	/// example, with a frequency of 1, 72 KPH and PixelToMeter 2, it gives 72000/3600 = 20 m/s,
	/// then 10 pixels, then 10 posted.
	/// </summary>
	float GetSpeed(Vector3 curPoint, Vector3 newPoint)
	{
		float ratioPerSecond = 3600 / TASingleton<GameSettings>.Instance.GameGetLocationFreq;

		float speedPerSecondInMeters = TASingleton<GameSettings>.Instance.CarSpeedKPH * 1000 / ratioPerSecond; // calc meters per second
		float speedPerSecondInPixels = speedPerSecondInMeters / TASingleton<GameSettings>.Instance.PixelToMeter;

		float spi = speedPerSecondInPixels / TASingleton<GameSettings>.Instance.GameGetLocationFreq;
		
		lastRegisteredSpeed = spi;
		On_PostSpeed(spi);

		speed = TASingleton<GameSettings>.Instance.CarSpeedKPH;
		return this.speed;
	}
	
	/// <summary>
	/// Adds the step in metres to the DISTANCE collectable, rounded by Convert.ToInt32 to nearest
	/// even, so 12.5 becomes 12. It then posts the running total in kilometres.
	/// </summary>
	public void PostTotalDistance(float addOnDistance)
	{
		postCalcDistance(addOnDistance);
		On_PostDistance(this.totalDistance);
	}

	protected void postCalcDistance(float addOnDistance)
	{
		TASingleton<CollectableManager>.Instance.incCollectable("DISTANCE", Convert.ToInt32(addOnDistance * 1000));	
	}

	// angle as horizon zero
	public float GetAngle(Vector3 curPoint, Vector3 newPoint)
	{
		// +Z is the front vector
		if(curPoint.x == newPoint.x && curPoint.z == newPoint.z)
			return lastAngle;
		
		// Matching x and z return lastAngle before this point.
		float angle;
		// Targets on the left, or with equal x, measure from -z plus 180; targets on the right
		// measure from +z. For example, moving toward -x gives 270, toward +x gives 90, and
		// straight along +z with equal x gives 360.
		if(newPoint.x <= curPoint.x)
		{
			// angle for on left side
			angle = Vector3.Angle(newPoint - curPoint, Vector3.back);
			angle = angle + 180;
		}
		else
		{
			// angle for on right side
			angle = Vector3.Angle(newPoint - curPoint, Vector3.forward);
		}
		return angle;
	}
	
	/*
	 * Sequence methods
	 */
	bool IsJunction()
	{
		// True only when the turn point is raw index 0 and that point is marked as a junction.
		return ((this.curSequence.turnPointID == 0) && GetRawPoint(this.curSequence.turnPointID).junction);
	}

	/// <summary>
	/// With curPoint -1, any of the count links may be picked. Otherwise only the first count-1 are
	/// drawn, and a hit on curPoint steps to the next link, wrapping to 0. For example, links
	/// [4,7,9] with curPoint 7 give 4, or 9 via 7. A single link is returned even when it leads
	/// back.
	/// </summary>
	int GetNextRandomTurnPoint(int curPoint, int reachPoint)
	{
		int count = GetRawPoint(reachPoint).linkPoints.Length;
		int rnd;
		
		if (curPoint != -1)
			rnd = UnityEngine.Random.Range(0, count - 1);
		else
			rnd = UnityEngine.Random.Range(0, count);
		
		if (GetRawPoint(reachPoint).linkPoints[rnd] != curPoint) {
			return GetRawPoint(reachPoint).linkPoints[rnd];
		} else {
			if (rnd + 1 <= count - 1) {
				return GetRawPoint(reachPoint).linkPoints[rnd + 1];
			} else {
				return GetRawPoint(reachPoint).linkPoints[0];
			}
		}
	}
	
	/// <summary>
	/// Places a green marker and an index label on each raw point, and red markers for its links 18
	/// units apart and centred above it. For example, 3 links sit at offsets +18, 0 and -18.
	/// </summary>
	private void DrawIndicators()
	{
		
		for (int i = 0; i < RawPoints.Length; i++)
		{
			CreateMarker(GetRawPoint(i).loc, Color.green);
			var lb = Utility.NewInstance(this.trackMarkerLabel, GetRawPoint(i).loc + new Vector3(-3, 3, 399));
			lb.GetComponent<TextMesh>().text = i.ToString();
			for (int j = 0; j < GetRawPoint(i).linkPoints.Length; j++)
			{
				Vector3 ppoint = GetRawPoint(i).loc + Vector3.up * 18 + Vector3.right * ((GetRawPoint(i).linkPoints.Length-1) * 18/2) + Vector3.left * 18 * j;
				CreateMarker(ppoint, Color.red);
				
				var ll = Utility.NewInstance(this.trackMarkerLabel, ppoint + new Vector3(-3, 3, 399));
				ll.GetComponent<TextMesh>().text = GetRawPoint(i).linkPoints[j].ToString();
			}
		}
	}
	
	void CreateMarker(Vector3 location, Color color)
	{
		GameObject fake = Utility.NewInstance (this.trackMarkerPrefab, location + Vector3.forward * 400);
		fake.gameObject.renderer.material.color = color;
 	}
	
	/// <summary>
	/// Stops GetNextPoint from advancing and makes SpeedMutilplier return 1.
	/// </summary>
	public void On_GameStop()
	{
		this.gamestop = true;
	}

	/// <summary>
	/// Subscribes while enabled. OnDisable and OnDestroy both unsubscribe, and removing a handler
	/// that is absent does nothing.
	/// </summary>
	void OnEnable()
	{
		GameManager.On_GameStop += On_GameStop;
	}
	
	void OnDisable()
	{
		GameManager.On_GameStop -= On_GameStop;
	}
	
	void OnDestroy()
	{
		GameManager.On_GameStop -= On_GameStop;
	}
	
	private void OnDrawGizmos_()
	{
		if (RawPoints != null) {
			foreach (NavLoc pt in RawPoints) {
				Gizmos.DrawSphere(pt.loc, 10);
			}
		}
	}
}
