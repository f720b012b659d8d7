/*
 * Directed link toward a target point, with a display label and an optional segment; equality and
 * hashing use the target point alone.
 */
using UnityEngine;

public class RouteConnection {

	private Vector3 targetPoint;
	private string displayText;
	private Segment segment;
	
	public Vector3 TargetPoint{
		get{return targetPoint;}
	}
	
	public string DisplayText{
		get{return displayText;}
	}
	
	public Segment Segment{
		get{return segment;}
		set{segment = value;}
	}
	
	public RouteConnection(Vector3 targetPoint, string displayText) {
		this.targetPoint = targetPoint;
		// A null label becomes empty, so DisplayText never returns null.
		this.displayText = displayText!=null?displayText:string.Empty;
	}
	
	public override int GetHashCode ()
	{
		return targetPoint.GetHashCode();
	}
	

	public override bool Equals (object obj)
	{
		RouteConnection other = obj as RouteConnection;
		return other != null && targetPoint.Equals(other.targetPoint);
	}
}
