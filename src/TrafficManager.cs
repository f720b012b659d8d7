/*
 * Scene-surviving singleton that owns the route map and tracks which directional segments are
 * occupied. Vehicles ask CanEnter, then report SegmentEntered, which books the segment and
 * schedules a release after 0.75 seconds; SegmentExited releases it earlier. The map and the
 * occupancy table are reset by the two scene entry methods, and the game stop event cancels a
 * pending invoke.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrafficManager : TASingleton<TrafficManager> {
	
	public GameObject roadSegPrefab;
	public GameObject roadSegParent;
	RouteMap roadMap;
	
	public DrivingSide defaultDrivingSide;
	private HashSet<Segment> projectedForwardRoute;
	public int projectedForwardRouteSize;
	protected bool recalulatingForward;
	
	public float currentForwardAngle;
	
	Dictionary<MapTileID, ICollection<Vector3>>   roadPointsPerTile = new Dictionary<MapTileID, ICollection<Vector3>>();
	
	public Vector3 currentPT = Vector3.zero;
	public Vector3 lastPT = Vector3.zero;
	public Vector3 projectedForwardPT = Vector3.zero;
	public string currentPTname = "None";
	public bool projectedForwardRouteChange;
	
	public int forwardProjectionLength;
	
	public float MAX_ANGLE_DIFF_VALID = 20f;
	public float MIN_ANGLE_FOR_NEW_PROJECTION = 4f;
		
	public float projectionCalculationInterval;
	
	/// <summary>
	/// Created only in Reset, so Init4GameScene or RunAfterRestartGameScene must run before any
	/// occupancy call.
	/// </summary>
	private Dictionary<DirectionalSegment, GameObject> busySegments; //O(1) segment occupied lookup by Segment
	
	public static bool created = false;
	
	
	//segment rotation switch if route changed
	private bool segmentRotated;
	private int segmentLocked;
	
	
	public RouteMap RoadMap{
		get{return roadMap;}
	}

	public bool SegmentRotated {
		get {
			return this.segmentRotated;
		}
		set {
			segmentRotated = value;
		}
	}
	
	public int SegmentLocked {
		get {
			return this.segmentLocked;
		}
		set {
			segmentLocked = value;
		}
	}
	

	private void Awake(){
		// The static flag makes the first instance persist across loads; a later one destroys
		// itself and skips setup.
		if(!created){
			roadMap = new RouteMap();
			DontDestroyOnLoad(gameObject);
			created = true;
			projectedForwardRoute = new HashSet<Segment> ();
			recalulatingForward = false;
			projectedForwardRouteChange = false;
		}
		else{
			Destroy(gameObject);
		}
	}
	

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Mirrors the map's point count into a public field each frame.
		totalPointCount = roadMap.GetTotalPointCount();
	}
	
	public int totalPointCount;
	public bool haltTraffic;
	public void Init4GameScene(){
		Reset();
		recalulatingForward = false;
		projectedForwardRouteChange = false;
	}
	
	public void RunAfterRestartGameScene(){
		// Unlike Init4GameScene, this also empties the road graph and resets the tracked positions
		// to the origin.
		roadMap.Clear();
		Reset ();
		projectedForwardRoute = new HashSet<Segment> ();
		recalulatingForward = false;
		currentPT = Vector3.zero;
		lastPT = Vector3.zero;
		projectedForwardPT = Vector3.zero;
		projectedForwardRouteChange = false;
	}
	
	void Reset(){
		busySegments = new Dictionary<DirectionalSegment, GameObject>();
		
	}
	
	//Driving Side//
	public DrivingSide OtherDrivingSide(DrivingSide side){
		int answer;
		// Any value other than LEFT maps to LEFT.
		if(side == DrivingSide.LEFT){
			answer = (int)DrivingSide.RIGHT;
		}else{
			answer = (int)DrivingSide.LEFT;
		}
		return (DrivingSide)answer;
	}
	
	//Collision Management//
	public bool CanEnter(DirectionalSegment segment, GameObject go){
		return !busySegments.ContainsKey(segment);
	}

	public void SegmentEntered(DirectionalSegment segment, GameObject go){
		// Dictionary.Add throws if the key is already present, so callers must check CanEnter
		// first.
		busySegments.Add(segment, go);
		// The timed release frees the segment even if no exit is reported.
		StartCoroutine(ScheduleSegmentRelease(segment, go, 0.75f));
	}
	
	public void SegmentExited(DirectionalSegment segment, GameObject go){
		ReleaseSegment(segment, go);
	}
	
	IEnumerator ScheduleSegmentRelease(DirectionalSegment segment, GameObject go, float time){
		yield return new WaitForSeconds(time);
		ReleaseSegment(segment, go);
		yield return null;
	}
	
	private void ReleaseSegment(DirectionalSegment segment, GameObject go){
		GameObject goBusyWith;
		if(busySegments.TryGetValue(segment, out goBusyWith)){
			// Only the current holder frees the segment, so a late timer from an earlier occupant
			// cannot release it after another vehicle has entered.
			if(goBusyWith == go){
				busySegments.Remove(segment);
			}
		}
	}
	
	protected void On_GameStop(){
		// Cancels any pending Invoke of that method name on this component.
		CancelInvoke("GenerateProjectedForwardRoute");
	}
	
	protected void On_GameReady(){
		if(!DebugManager.Instance.disableEnemies) {
		}
	}
	
	void OnDrawGizmos_(){
		Gizmos.color = Color.green;
		if(roadMap != null){
			ICollection<Vector3> newPoints = roadMap.GetAllPoints();
			foreach(Vector3 newPoint in newPoints){
				Gizmos.DrawSphere(newPoint, 3f);
				ICollection<RouteConnection> newConnections = roadMap.GetConnections(newPoint);
				foreach(RouteConnection conn in newConnections){
					Vector3 connPoint = conn.TargetPoint;
					// Each connection is drawn as two lines through its midpoint lifted 20 units.
					Vector3 point = Vector3.MoveTowards(newPoint, connPoint, Vector3.Distance(newPoint, connPoint)/2);
					point += Vector3.up*20;
					Gizmos.DrawLine(newPoint, point);
					Gizmos.DrawLine(point, connPoint);
				}
			}
						
		}
	}
	
	private void OnEnable(){
		GameManager.On_GameStop += new GameManager.OnGameStopHandler( On_GameStop );
		GameWorldController.On_GameReady += new GameWorldController.OnGameReadyHandler (On_GameReady);
	}
	
	private void OnDisable(){
		// A new delegate over the same method and target equals the one added, so this removes it;
		// OnDestroy repeats the removal, which is harmless once it is gone.
		GameManager.On_GameStop -= new GameManager.OnGameStopHandler( On_GameStop );
		GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler (On_GameReady);
	}
	
	private void OnDestroy(){
		GameManager.On_GameStop -= new GameManager.OnGameStopHandler( On_GameStop );
		GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler (On_GameReady);
	}
	
	
}
