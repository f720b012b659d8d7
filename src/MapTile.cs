/*
 * A pooled map tile that resets its per-use state each time it leaves or returns to the pool.
 * UnPark activates it, clears the enrichment and location flags, stores the location and places
 * the tile at that x and z with y set to zero. Park deactivates it, clears its texture flag and
 * identity, and hands any road points to the traffic road map for removal.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapTile : Poolable {
	public string atlasID = string.Empty;
	public bool textureLoaded = false;
	
	protected bool enriched = false;	
	protected bool locationSet = false;
	
	public string visualPoint = "0,0"; //world-x, world-z
	protected bool roadsideEnriched = false;	

    public bool SkiesEnriched = false;
	
	private ICollection<UnityEngine.Vector3> roadPoints;
	private ICollection<UnityEngine.Vector3> roadsidePoints;
    private Dictionary<RoadPieceGameObject,RoadPieceGameObject>  segments = new Dictionary<RoadPieceGameObject,RoadPieceGameObject>();
	
	public int numRoadsidePoints = 0;
	public static GameObject marker; 

	override public void UnPark(Vector3 loc, float _surfaceAngle = 0) {
		SetActive(true);
		hidden = true;
		enriched = false;
		roadsideEnriched = false;
		locationSet = false;
		inPool = false;
		unParkLocation = loc;
		enabled = true;
		visualPoint = "0,0";
		BecameVisible ();
		RefreshTransform();
	}
	
	override public void Park() {
		SetActive(false);		
		textureLoaded = false;
		hidden = false;
		visualID = "NoId";
		inPool = true;
		locationSet = false;
		visualPoint = "0,0";
		if(roadPoints != null) {
			// The coroutine runs on GameManager because this tile was deactivated just above, and
			// an inactive object can't run coroutines.
			TASingleton<GameManager>.Instance.StartCoroutine(TASingleton<TrafficManager>.Instance.RoadMap.RemovePoints(roadPoints));
			roadPoints = null;
		}		
		tileID = MapTileID.Empty;
		roadsidePoints = null;
		numRoadsidePoints = 0;
		BecameInvisible(false);
		enabled = false;
	}
	
	void Start () {
	
	}
	
	public ICollection<UnityEngine.Vector3> RoadPoints
	{
		get {
			return roadPoints;
		}
		set {
			roadPoints = value;
		}
	}
	
	private void RefreshTransform() {
		// positions here are relative to 0
		transform.position = new Vector3(unParkLocation.x, 0, unParkLocation.z);
		// Only this method sets locationSet to true; both Park and UnPark clear it first.
		locationSet = true;
	}

	void OnBecameVisible() {
					
	}

	void OnDrawGizmos_() {
		Gizmos.DrawWireCube(transform.position, new Vector3(256, 1, 256));
	}
}
