/// <summary>
/// Terrain type of a map pixel. Values are bit indexes (1 &lt;&lt; code) and are stored as bytes in
/// tile data, so they must not change.
/// </summary>
public enum ColorCode
{
    ROAD = 0,
    GRASS = 1,
    WATER = 2,
    TRANSITION = 3,
    ALLEY = 4
}
