/*
 * Keys a segment by its two endpoints in either order, so (a, b) and (b, a) are equal and hash
 * alike; the comparer only forwards to the struct's own Equals and GetHashCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public struct SegmentKey {
	public readonly Vector3 p1;
	public readonly Vector3 p2;

	public SegmentKey(Vector3 p1, Vector3 p2) {
		this.p1 = p1;
		this.p2 = p2;
	}

	public override int GetHashCode() {
		// Summing does not depend on order, which matches Equals.
		return p1.GetHashCode() + p2.GetHashCode();
	}

	public override bool Equals(object obj) {
		SegmentKey o = (SegmentKey)obj;
		if (p1 == o.p1) {
			return p2 == o.p2;
		} else {
			if (p1 == o.p2) {
				return p2 == o.p1;
			} else {
				return false;
			}
		}
	}
}

public class SegmentKeyComparer : IEqualityComparer<SegmentKey> {
	public SegmentKeyComparer() {
	}

	public bool Equals(SegmentKey k1, SegmentKey k2) {
		return k1.Equals(k2);
	}

	public int GetHashCode(SegmentKey k) {
		return k.GetHashCode();
	}
}
