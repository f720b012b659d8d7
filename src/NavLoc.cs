/*
 * Navigation point holding an id, a position, a junction flag and linked point ids, plus
 * NavSourceEnum for GPS or generated points; the short constructor chains to the full one with id
 * 0.
 */
using System;
using UnityEngine;

public struct NavLoc
{
	public int id;
	public Vector3 loc;
	public bool junction;
	public Int32[] linkPoints;
    private MapTileID tileID;

	public NavLoc(Vector3 loc, bool junction, Int32[] linkPoints) : this(0, loc, junction, linkPoints)
	{
	}

	public NavLoc(int id, Vector3 loc, bool junction, Int32[] linkPoints)
	{
		this.id = id;
		this.loc = loc;
		this.junction = junction;
		this.linkPoints = linkPoints;
	}
}

public enum NavSourceEnum
{
	GPS = 0,
	GENERATED = 1
}
