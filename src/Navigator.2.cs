using System;
using UnityEngine;

/// <summary>
/// linkPoints is an array reference and stays null in a default-initialised struct.
/// </summary>
public struct NavLoc
{
	public int id;
	public Vector3 loc;
	public bool junction;
	public Int32[] linkPoints;
    private MapTileID tileID;
}

public enum NavSourceEnum
{
	GPS = 0,
	GENERATED = 1
}
