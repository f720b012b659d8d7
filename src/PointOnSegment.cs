/*
 * Result of a segment lookup: the segment hit, a flattened hit point and the cast distance.
 */
using UnityEngine;

public class PointOnSegment {

	public Segment segment;
	public Vector3 point;
	public float distance;
}
