/*
 * Road layer name, height and mesh width, plus road vertex corners numbered from bottom-left 0 to
 * top-right 3.
 */
using UnityEngine;

public struct RoadLayerDef
{
    public string layerName;
    public float layerHeight;
    public float meshWidth;
}

public enum RoadVertexPos
{
	TopRight = 3,
	TopLeft = 2,
	BottomRight = 1,
	BottomLeft = 0
}
