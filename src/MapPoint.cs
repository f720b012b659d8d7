using System;
using UnityEngine;

/// <summary>
/// Geographic point; default(MapPoint) has Initialized false, which tells it apart from a real
/// point at 0,0.
/// </summary>
public struct MapPoint {
	public double   alon;
	public double   alat;
	public string   displayText;
	private bool    initialized;

	public static readonly MapPoint DEFAULT = default(MapPoint);
	
	/// <summary>
	/// creates a map geo point from a lat/lon pair and an optional display text
	/// </summary>
	public MapPoint(double lat, double lon, string displayText) {
		this.alon  		= lon;
		this.alat 		= lat;
		this.displayText = displayText;
		this.initialized = true;
	}
	
	/// <summary>
	/// creates a map geo point from a lat/lon pair and without a display text
	/// </summary>
	public MapPoint(double lat, double lon) {
		this.alon        = lon;
		this.alat        = lat;
		this.displayText = null;
		this.initialized = true;
	}
	
	/// <summary>
	/// floating point latitude
	/// </summary>
	public float latf {
		// Narrowing to float keeps about seven significant digits, roughly a metre at the degree
		// scale of coordinates.
		get {
			return (float)alat;
		}
	}
	
	/// <summary>
	/// floating point longitude
	/// </summary>
	public float lonf {
		get {
			return (float)alon;
		}
	}
	
	public bool Initialized {
		get {
			return initialized;
		}
	}
	
	/// <summary>
	/// convert a map point to a string
	/// </summary>
	public override string ToString() {
		// Format is "lon,lat " followed by the display text, so the trailing space remains even
		// with no text.
		String s = String.Empty;
		s += alon + "," + alat + " ";
		if(displayText != null) {
			s += displayText;
		}
		return s;
	}
}
