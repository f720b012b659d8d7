/*
 * Holds a line segment between two points with its direction and yaw, and treats two segments with
 * the same endpoints in either order as equal.
 */
using UnityEngine;
using System.Collections;
using System;

public class Segment {
    protected Vector3 p1;
    protected Vector3 p2;
    protected float angle;
    protected float segAngle;
    protected Vector3 dir;
    public SegmentType type = SegmentType.COLL;

    public Segment(Vector3 point1, Vector3 point2) {
		Init (point1, point2);
	}

	private void Init(Vector3 point1, Vector3 point2) {
		p1 = point1;
        p2 = point2;
		dir = p2 - p1;
        angle = Vector3.Angle(dir, p2);
        // A zero-length segment has no heading, so segAngle keeps its earlier value, 0 for a new
        // segment.
        if(dir != Vector3.zero) { 
            segAngle = Quaternion.LookRotation(dir).eulerAngles.y;
        }
	}

    /// <summary>
    /// Summing the point hashes gives reversed segments the same hash, matching Equals.
    /// </summary>
    public override int GetHashCode() {
        return (p1.GetHashCode() + p2.GetHashCode());
    }
    public override bool Equals(object obj) {
        Segment s = obj as Segment;
        if(p1 == s.p1 && p2 == s.p2) {
            return true;
        }
        if(p1 == s.p2 && p2 == s.p1) {
            return true;
        }
        return false;
    }
    public override string ToString() {
        return "(" + p1 + "),(" + p2 + ")";
    }
    public float ShowAngle() {
        return angle;
    }
    public float GetSegmentAngle() {
        return segAngle;
    }

    public Vector3 GetDirection() {
        return dir;
    }
    public Vector3 GetP1() {
        return p1;
    }
	public Vector3 GetP2() {
		return p2;
	}
	/// <summary>
	/// Goes through Init so dir and segAngle are recomputed for the swapped endpoints.
	/// </summary>
	public void Reverse() {
		Vector3 p1Copy = p1;
		Vector3 p2Copy = p2;
		Init(p2Copy, p1Copy);
	}

    public bool IsEndPoint(Vector3 point) {
        return ((p1 == point) || (p2 == point));
    }
    public bool IsInPointCollection(System.Collections.Generic.ICollection<Vector3> points) {
        return (points.Contains(p1) || points.Contains(p2));
    }
}
