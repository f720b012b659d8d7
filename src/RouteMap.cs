/*
 * Keeps a directed graph from each road point to a set of outgoing connections, deduplicated by
 * target point. AddBidirectionalConnection stores a separate copy for each direction. The
 * forward-route methods walk that graph, taking at each point the branch closest to a heading and
 * recursing for a set number of steps. FindClosestSegment uses a physics cast rather than the
 * graph.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class RouteMap {
	
		
	Dictionary<Vector3, HashSet<RouteConnection>> points = new Dictionary<Vector3, HashSet<RouteConnection>>();
	
	/// Empty ICollection Instance
	private static readonly HashSet<RouteConnection> EMPTY_CONNECTION_SET = new HashSet<RouteConnection>();
	
	GameObject roadSegParent;
	
	public void AddBidirectionalConnection(Vector3 point1, RouteConnection connection){
		Vector3 point2 = connection.TargetPoint;
		// A point linked to itself is skipped, so this method adds no self-link.
		if(point1 == point2){
			return;
		}
		RouteConnection con1 = AddConnection(point1, point2, connection);
		RouteConnection con2 = AddConnection(point2, point1, connection);
	}
	
	public RouteConnection AddConnection(Vector3 point1, Vector3 point2, RouteConnection sourceConnection) {
		// A fresh object per direction gives each stored link its own target while copying the
		// label and segment.
		RouteConnection connection = new RouteConnection(point2, sourceConnection.DisplayText);
		connection.Segment = sourceConnection.Segment;
		HashSet<RouteConnection> connectionSet = null;
		points.TryGetValue (point1, out connectionSet);
		if (connectionSet == null) {
			connectionSet = new HashSet<RouteConnection> ();
			points.Add (point1, connectionSet);
		}
		// Connections compare by target only, so a second link to the same target is not stored
		// even if its label differs, yet the fresh object is still returned.
		if(!connectionSet.Contains(connection)){
			connectionSet.Add(connection);
		}
		return connection;
	}
	
	public int GetTotalPointCount(){
		return points.Count;
	}
	
	public ICollection<Vector3> GetAllPoints(){
		return points.Keys;
	}
	
	public ICollection<RouteConnection> GetConnections(Vector3 point){
		HashSet<RouteConnection> connections = null;
		if(!points.TryGetValue (point, out connections)){
			return EMPTY_CONNECTION_SET;
		}else{
			return connections;
		}
		
	}
	
	public static IList<Vector3> CreatePointList(ICollection<RouteConnection> connections) {
		IList<Vector3> list = new List<Vector3> (connections.Count);
		foreach (RouteConnection conn in connections) {
			list.Add (conn.TargetPoint);
		}
		return list;
	}


	public int GetConnectedPointsCount(Vector3 point) {
		HashSet<RouteConnection> connections = null;
		points.TryGetValue (point, out connections);
		return connections != null?connections.Count:0;
	}


	public void Clear() {
		points.Clear();
	}
	
	public PointOnSegment FindClosestSegment(Vector3 point, float maxDistance){ //for setting related navigation //setting target
		PointOnSegment resultPoint = null;
		
		int roadSegMask = 1<<LayerMask.NameToLayer("RoadSegments");
		
		RaycastHit hit;
		// The sphere of radius maxDistance starts 100 units below the point and sweeps 200 units
		// up; hit.distance is measured along that sweep, not from the point.
		if(Physics.SphereCast(point+Vector3.down*100,maxDistance, Vector3.up, out hit, 200,roadSegMask)){
			GameObject go = hit.collider.gameObject;
			SegmentGameObject sgo = go.GetComponent<SegmentGameObject>();
			if(sgo != null){
				resultPoint = new PointOnSegment();
				resultPoint.segment = sgo.segment;
				resultPoint.point = hit.point;
				// point is a field, so Set changes it in place, putting the hit on the y = 0
				// plane.
				resultPoint.point.Set(resultPoint.point.x, 0, resultPoint.point.z);
				resultPoint.distance = hit.distance;
			}
		}
		
		return resultPoint;
	}
	
	public HashSet<Segment> GetForwardRouteByPoint(Vector3 root, float angle, int length=1, HashSet<Segment> res =null){
		HashSet<Segment> forwardSegment = new HashSet<Segment>();
		
		// Starting at 360 means any wrapped difference, at most 180, beats it, so the first
		// non-root target becomes a candidate.
		float angleDiff = 360;
		Vector3 closestPointInForwardDir = Vector3.zero;
		
		bool modifiedResult = false;
		ICollection<RouteConnection> cons = GetConnections(root);
		if( cons != null && cons.Count > 0){
			foreach(RouteConnection conn in cons){
				
				Vector3 p2 = conn.TargetPoint;
				Segment seg = new Segment(root,p2);
				
				if(p2 != root){
					float sAngle = seg.GetSegmentAngle();
					// The difference wraps, so 350 and 10 differ by 20 rather than 340.
					float diff = Mathf.Abs(Mathf.DeltaAngle(sAngle, angle));
					if(diff < angleDiff ){
						closestPointInForwardDir = p2;
						angleDiff = diff;
					}
				}
			}//traverse connections at connecting point
			
			// Vector3.zero marks that no candidate was found, so nothing is added or followed in
			// that case.
			if(closestPointInForwardDir != Vector3.zero){
				Segment nextSeg = new Segment(root,closestPointInForwardDir);
				if(res == null){
					forwardSegment.Add(nextSeg);
					modifiedResult = true;
				}else{
					if (!res.Contains(nextSeg)){
						forwardSegment.Add(nextSeg);
						modifiedResult = true;
					}else{
						//ignore existing segment
					}
				}
				
				// Each call adds at most one segment, so length 3 gives up to three chained
				// segments; the recursion starts at the chosen end with that segment's angle and
				// receives this level's set as res.
				if( modifiedResult && length-1 > 0){
					forwardSegment.UnionWith(GetForwardRouteByPoint(closestPointInForwardDir, nextSeg.GetSegmentAngle(),length-1, forwardSegment));
				}
				
			}
			
			
		}
		return forwardSegment;
	}
	
	public HashSet<Segment> GetForwardRouteBySegment(Segment root, int length=1, HashSet<Segment> res =null){
		HashSet<Segment> forwardSegment = new HashSet<Segment>();
		
		float angleDiff = 360;
		Vector3 closestPointInForwardDir = Vector3.zero;
		
		bool modifiedResult = false;
		// Same search as GetForwardRouteByPoint, but starting from root's second point and using
		// root's own angle as the heading.
		ICollection<RouteConnection> cons = GetConnections(root.GetP2());
		if( cons != null && cons.Count > 0){
			foreach(RouteConnection conn in cons){
				
				Vector3 p2 = conn.TargetPoint;
				
				if(p2 != root.GetP2()){
					Segment seg = new Segment(root.GetP2(), p2);
					float sAngle = seg.GetSegmentAngle();
					float diff = Mathf.Abs(Mathf.DeltaAngle(sAngle, root.GetSegmentAngle()));
					if(diff < angleDiff ){
						closestPointInForwardDir = p2;
						angleDiff = diff;
					}
				}
			}//traverse connections at connecting point
			Segment nextSeg = new Segment(root.GetP2(), closestPointInForwardDir);
					
			if(res == null){
				forwardSegment.Add(nextSeg);
				modifiedResult = true;
			}else{
				if (!res.Contains(nextSeg)){
					forwardSegment.Add(nextSeg);
					modifiedResult = true;
				}else{
					//ignore existing segment
				}
			}
			
			if( modifiedResult && length-1 > 0){
				forwardSegment.UnionWith(GetForwardRouteBySegment(nextSeg,length-1, forwardSegment));
			}
			
		}
		return forwardSegment;
	}
	
	/// <summary>
	/// Coroutine that does all its work before its single yield, so the whole removal happens on
	/// the first step.
	/// </summary>
	public IEnumerator RemovePoints(ICollection<Vector3> pointsToRemove) {
		foreach(Vector3 pointToRemove in pointsToRemove) {
			HashSet<RouteConnection> connectionsToRemove;
			if(points.TryGetValue(pointToRemove, out connectionsToRemove)) {
				
				foreach(RouteConnection connectionToRemove in connectionsToRemove) {
					HashSet<RouteConnection> conn = connectionsToRemove;
					int removed = conn.RemoveWhere (delegate(RouteConnection p) {
						return pointToRemove == p.TargetPoint;
					});
				}
				// Only the listed point's own entry is removed; the sets of other points are not
				// touched.
				points.Remove(pointToRemove);
			}
		}
		yield return null;
	}
}
