using System;

/// <summary>
/// Tile ID identifies tile at a specified zoom level. 
/// It contains X and Y coordinates of a tile.	
/// Each tile has an ID, which uniquely identifies the tile at the zoom level.	
/// The ID is formed by the row (yid) and column (xid).	
/// </summary>
public struct MapTileID
{
    /// <summary>
    /// Sentinel for a tile not in use; the extra constructor arguments are not stored.
    /// </summary>
    public static readonly MapTileID Empty = new MapTileID(-1, -1, 15, 1);
	
	private int tilex;
	public int Tilex{
		get{ return tilex;}
		set{ tilex = value;}
	}
	private int tiley;
	public int Tiley{
		get{ return tiley;}
		set{ tiley = value;}
	}

	public MapTileID(int tilex, int tiley, int imusk = 15, int idelta = 1)
	{
		this.tilex = tilex;
		this.tiley = tiley;
	}
	
	public string format() {
		return tilex+"_"+tiley;
	}

    /// <summary>
    /// Declared without override, so it hides ToString only when called on the struct type itself;
    /// boxed calls use the default.
    /// </summary>
    public string ToString()
    {
        return this.format();
    }
	
	/// <summary>
	/// Expects the "x_y" form written by format, for example "12_-3" gives (12, -3).
	/// </summary>
	public static MapTileID parse(string s) {
		int sep = s.IndexOf('_');
		int newX = System.Convert.ToInt32(s.Substring(0, sep));
		int newY = System.Convert.ToInt32(s.Substring(sep + 1));
		return new MapTileID (newX, newY);
	}
	
	
	public override int GetHashCode() { 
		int hash = this.tilex;
		// Example: tile (2, 5) hashes to 2*31+5 = 67.
		hash = (31 * hash) + this.tiley; 
		return hash; 
	}
	
	public override bool Equals(object obj) {
		// The cast throws on a null or non-MapTileID argument.
		MapTileID o = (MapTileID)obj;
		if(tilex == o.Tilex && tiley == o.Tiley) {
			return true;
		}
		return false;
	}
	
	public static bool operator == (MapTileID id1, MapTileID id2) {
		return id1.Equals(id2);
	}
	
	public static bool operator != (MapTileID id1, MapTileID id2) {
		return !id1.Equals(id2);
	}
}
