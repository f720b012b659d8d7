using System;
using UnityEngine;

public class MapUtils {
    public static int SCALE_FACTOR = 1;
	
	
	//--------------------------- TILE <-> XY ---------------------------
	/// <summary>
	/// Returns X coordinate in the absolute XY reference frame defined by the TILE REF, TILE SIZE and ZOOM LEVEL
	/// </summary>
	public static int GetAbsoluteX(MapTileID tileID, int tileSize) {
        // Every public conversion scales tileSize here; calls that pass an already scaled size on
        // scale again, which changes nothing only while SCALE_FACTOR is 1.
        tileSize *= MapUtils.SCALE_FACTOR;
		return tileID.Tilex *  tileSize;
	}
	
	/// <summary>
	/// Returns Y coordinate in the absolute XY refrence frame defined by the TILE REF, TILE SIZE and ZOOM LEVEL
	/// </summary>
	public static int GetAbsoluteY(MapTileID tileID, int tileSize) {
        tileSize *= MapUtils.SCALE_FACTOR;
		return tileID.Tiley * tileSize;
	}

	public static TAPoint TileID2AbsoluteXY(MapTileID tileID, int tileSize)
	{
        tileSize *= MapUtils.SCALE_FACTOR;
		return new TAPoint(GetAbsoluteX(tileID, tileSize), GetAbsoluteY(tileID, tileSize));
	}

	public static TAPoint GetTileAbsoluteXY(MapTileID tile, int tileSize){
		return TileID2AbsoluteXY(tile, tileSize);
	}
	
	/// <summary>
	/// Converts absolute XY location to tile ID in the XY reference frame defined by the given tile ref, tile size and zoom
	/// </summary>
	public static MapTileID AbsoluteXY2TileID(int x, int y, int tileSize)
	{
        tileSize *= MapUtils.SCALE_FACTOR;
		// Integer division runs before the float cast, so it rounds toward zero: x = -1 with size
		// 256 gives tile 0, not -1.
		return new MapTileID(Mathf.FloorToInt((float)(x / tileSize)), Mathf.FloorToInt((float)(y / tileSize)));
	}
	
	public static MapTileID AbsoluteXY2TileID(TAPoint absoluteXY, int tileSize)
	{
        tileSize *= MapUtils.SCALE_FACTOR;
		return AbsoluteXY2TileID(absoluteXY.x, absoluteXY.y, tileSize);
	}
	
	//returns absolute location of specific point within the tile	
	public static TAPoint LocationInTileToAbsoluteXY(MapTileID tileID, int x, int y, int tileSize)
	{
        tileSize *= MapUtils.SCALE_FACTOR;
        // The position within the tile is added to the tile's corner.
        TAPoint tileXY = TileID2AbsoluteXY(tileID, tileSize);
        
		return new TAPoint(tileXY.x + x, tileXY.y + y);
	}
	
	public static TAPoint LocationInTileToAbsoluteXY(MapTileID tileID, TAPoint locationInTile, int tileSize) {
		return LocationInTileToAbsoluteXY(tileID, locationInTile.x, locationInTile.y, tileSize);
	}
	
	//-------------------------- XY<->LatLon -----------------------------
	
	/// <summary>
	/// Converts absolute X to lon.
	/// Steps: absolute X -> abs X - X in 0,0 tile -> new X  * longitude size
	/// 
	/// now zoom param default = 18
	/// </summary>
	public static double AbsoluteXToLon(double x, int tileSize, int zoom = 18)
	{
        tileSize *= MapUtils.SCALE_FACTOR;
		// Absolute X is 0 at longitude -180 and tileSize*2^zoom at +180; the result is then
		// wrapped into -180..180.
		double lon = (x - tileSize*Mathf.Pow(2, zoom - 1))/((tileSize*Mathf.Pow(2, zoom))/360);
		while(lon > 180) lon -= 360;
		while(lon < -180) lon += 360;
		return lon;
	}
	
	/// <summary>
	/// Converts lon to absolute X.
	/// Steps: abs X - X in 0,0 tile -> new X * longitude size
	/// 
	/// now zoom param default = 18
	/// </summary>
	/// <param name="lon"></param>
	/// <returns></returns>
	public static int LonToAbsoluteX(double lon, int tileSize, int zoom = 18)
	{
        tileSize *= MapUtils.SCALE_FACTOR;
		// Example: lon 0, tile 256, zoom 18 gives 256*2^17 = 33554432, the world's horizontal
		// midpoint.
		return (int)Mathf.Round(tileSize * Mathf.Round(Mathf.Pow(2, zoom - 1)) + (float)lon*tileSize*Mathf.Pow(2, zoom)/360);
	}

	/// <summary>
	/// Converts absolute Y to lat.
	/// steps: absolute Y -> abs Y - Y in 0,0 tile -> new Y * latitude size 
	/// 
	/// now zoom param default = 18
	/// </summary>
	/// <param name="y"></param>
	/// <returns></returns>
	public static double AbsoluteYToLat(double y, int tileSize, int zoom = 18)
    {
        tileSize *= MapUtils.SCALE_FACTOR;
        // Inverse Mercator: Y is measured from the world's vertical midpoint and scaled so 2π
        // radians span the full map height; Y grows southward.
        float num1 = (float)(y - tileSize * Mathf.Pow((float)2, (float)(zoom - 1))) / (-tileSize * Mathf.Pow((float)2, (float)zoom) / 6.28318548f);
        double num2 = (double)((2 * Mathf.Atan(Mathf.Exp(num1)) - 1.57079637f) / 0.0174532924f);

		if (num2 < -90)
			num2 = -90;
		if (num2 > 90)
			num2 = 90;
		
		return num2;
	}
	
	/// <summary>
	/// Converts lat to absolute Y.
	/// Steps: abs Y - Y in 0,0 tile -> new Y * latitude size
	/// 
	/// now zoom param default = 18
	/// </summary>
	/// <param name="lat"></param>
	/// <returns></returns>
	public static int LatToAbsoluteY(double lat, int tileSize, int zoom = 18){
        tileSize *= MapUtils.SCALE_FACTOR;
        // Sine is clamped away from ±1 so the log stays finite at the poles.
        float num1 = Mathf.Sin( (float)lat * Mathf.PI / 180 );
		if (num1 < -0.9999f)
			num1 = -0.9999f;
		if (num1 > 0.9999f)
			num1 = 0.9999f;
		
		return (int)Mathf.Round(tileSize * Mathf.Pow((float)2, (float)(zoom - 1)) + 0.5f * Mathf.Log((1 + num1)/(1 - num1)) * (-(tileSize*Mathf.Pow((float)2, (float)zoom))/ 6.28318548f ) );
	}






	/// <summary>
	/// Converts XY from the absolute reference to the XY reference frame defined by the given xy offset object
	/// </summary>
	/// <param name="location"></param>
	/// <param name="xyoffset"></param>
	/// <returns></returns>
	public static TAPoint TranslateToClientWorld(TAPoint location, TAPoint xyoffset) {
		
		int newX = location.x - xyoffset.x;
		// Absolute Y grows southward while world Z grows northward, hence the sign flip.
		int newY = -(location.y - xyoffset.y); //unity invert z by default, 
		return new TAPoint(newX, newY);
	}
	
	/// <summary>
	/// Converts XY from client locally to absolute based on the given xy offset.
	/// </summary>
	public static TAPoint TranslateToAbsolute(float clientX, float clientZ, TAPoint xyoffset) {

		float newX = clientX + xyoffset.x;
		float newY = xyoffset.y - clientZ; //invert sign for vertical axis
		
		// The float result is truncated to integer world units.
		return new TAPoint((int)newX, (int)newY);
	}

	//--------------------- Tile <-> Lat Lon  ------------------------------

	public static double[] TileIDToLatLon(MapTileID tileID, int zoom = 18){
        double[] retVal = Tilenums2latlon(tileID.Tilex, tileID.Tiley, zoom);
		return retVal;
	}

	/**
	 * Converts lat long to tile XY. returns result as a int array [x,y]
	 */
	public static int[] LatLonToTileXY(double lat, double lon, int zoom = 18)
	{
		return Latlon2tilenums(lat, lon, zoom);
	}

	public static MapTileID LatLon2TileID(double lat, double lon, int zoom = 18)
	{
		int[] latlonAsXY = Latlon2tilenums(lat, lon, zoom);
		int tileX = latlonAsXY[0];
		int tileY = latlonAsXY[1];
		return new MapTileID(tileX, tileY);
	}
	
	public static TAPoint GeoPointToAbsoluteXY(double lat, double lon, int tileSize, int zoom = 18)
	{
		int abslon = LonToAbsoluteX(lon, tileSize, zoom);
        int abslat = LatToAbsoluteY(lat, tileSize, zoom);
		return new TAPoint(abslon, abslat);
	}
	//--------------------- Tile <-> XY ------------------------------
	public static int[] Latlon2tilenums(double latitude, double longitude, int zoom = 18)
	{
		// Uses 2^(zoom-1) columns and the range 0..2 for xtile, which still gives 2^zoom tiles per
		// row; latitude and longitude are computed in single precision.
		int n = 1 << (zoom -1);
		latitude = Mathf.Deg2Rad * latitude;
		longitude = Mathf.Deg2Rad * longitude;
		double xtile = (1.0 + longitude / Mathf.PI) ;
		double ytile = (1.0f - Mathf.Log( Mathf.Tan((float)latitude) + 1.0f/Mathf.Cos((float)latitude)) / Mathf.PI );
		return new int[]{(int) (xtile * n),(int) (ytile * n)};
	}
	
	public static double[] Tilenums2latlon(int xtile, int ytile, int zoom = 18){
		// Example: zoom 18 gives n = 262144, so x tile 131072 is longitude 0.
		double n = 1 << zoom;
		double arcsin = Mathf.Atan((float)System.Math.Sinh( Mathf.PI * (1 - (2 * ytile / n)) ));
		double lon = (xtile * (360 / n)) - 180;
		double lat = Mathf.Rad2Deg * arcsin;
		return new double[]{ lat, lon};
	}

	//--------------------- distanceInMeters ------------------------
	public static double distanceInMeters(Vector3 position1, Vector3 position2, TAPoint xyoffset, int tileSize = 256, int zoom = 18)
    {
        // World positions go back to absolute map units, then to lat/lon, so the distance is the
        // geographic distance rather than the Unity distance.
        TAPoint p1 = TranslateToAbsolute(position1.x, position1.z, xyoffset);
        TAPoint p2 = TranslateToAbsolute(position2.x, position2.z, xyoffset);
		
		double lat1 = AbsoluteYToLat(p1.y, tileSize, zoom);
		double lon1 = AbsoluteXToLon(p1.x, tileSize, zoom);
		
		double lat2 = AbsoluteYToLat(p2.y, tileSize, zoom);
		double lon2 = AbsoluteXToLon(p2.x, tileSize, zoom);

        return distanceInMeters(lat1, lon1, lat2, lon2);
	}

    public static double distanceInMeters(double lat1, double lon1, double lat2, double lon2)
    {		
		// Haversine over a sphere of this radius: one degree of longitude at the equator comes to
		// about 111.3 km.
		double R = 6378137; //Radius of the earth in meters
		double dLat = Mathf.Deg2Rad*(lat2 - lat1);  
		double dLon = Mathf.Deg2Rad*(lon2 - lon1);  
		double R1lat = Mathf.Deg2Rad*lat1; 
		double R2lat = Mathf.Deg2Rad*lat2;
		double a = System.Math.Sin(dLat/2) * System.Math.Sin(dLat/2) +  
			System.Math.Sin(dLon/2) * System.Math.Sin(dLon/2) * System.Math.Cos(R1lat) * System.Math.Cos(R2lat); 
		double c = 2 * System.Math.Atan2(System.Math.Sqrt(a), System.Math.Sqrt(1-a));
		double d = R * c; //returns meters
		return d;
	}

}
