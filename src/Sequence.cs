/*
 * Holds start, turn and end point ids plus a turn path; struct copies share the same list.
 */
using System.Collections.Generic;
using UnityEngine;

public struct Sequence
{
	public int startPointID;
	public int turnPointID;
	public int endPointID;
	public List<Vector3> turnPath;
    public int turnPathPointID;
    public bool isStageEnd;
}
