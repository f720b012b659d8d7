/*
 * Ordered pair of points used as a key, so a segment from A to B and one from B to A are different
 * keys.
 */
using UnityEngine;

public class DirectionalSegment{
	
	Vector3 fromPoint;
	Vector3 toPoint;
	
	//constructor
	public DirectionalSegment(Vector3 fromPoint, Vector3 toPoint){
		this.fromPoint = fromPoint;
		this.toPoint = toPoint;
	}
	
	// Hash function based on
	// Joshua Bloch (2008-06-13). Effective Java (2 ed.). Prentice Hall. 
	public override int GetHashCode()
    {
        // Both point hashes are combined symmetrically, so A-to-B and B-to-A share a hash, while
        // Equals still tells them apart by order.
        int hash = fromPoint.GetHashCode() + toPoint.GetHashCode();
        hash = 31 * hash + toPoint.GetHashCode() + fromPoint.GetHashCode();
        return hash;
    }
	
	
	public override bool Equals(object obj){
		DirectionalSegment other = obj as DirectionalSegment;
		if(other == null){
			return false;
		}
		if(this.fromPoint == other.fromPoint && this.toPoint == other.toPoint){
			return true;
		}else{
			return false;
		}
	}

}
