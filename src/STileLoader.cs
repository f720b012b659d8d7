/*
 * Loads one map tile's raw bytes, either from a local cache file (when caching is on and the file
 * exists) or from the tile server unless movement is GENERATED. A caller runs loadSTile as a
 * coroutine and reads Stile once IsDone is true. Successful downloads are written back to the
 * cache through MagicThread.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;

public class STileLoader {
	private MapTileID tileID;
	private byte[] stile;
	private static long totalBytes = 0;
	private bool    mIsDone;
	
	private WWW www;
	
	public STileLoader(MapTileID tileID) {
		this.tileID = tileID;
		mIsDone = false;
	}
	
	public bool IsDone {
		get {
			return mIsDone;
		}
	}
	
	public byte[] Stile {
		get {
			return stile;
		}
	}
	
	public WWW getWWW() {
		return www;
	}

	private static string GetCacheDir() {
		return Application.persistentDataPath+"/stiles";
	}
	
	// Delete the cache directory
	public static void ClearCache(){
		DirectoryInfo dir = new DirectoryInfo(GetCacheDir());
		if (dir.Exists) {
			dir.Delete(true);
		}
	}
	
	public IEnumerator loadSTile () {
		bool enableCache = TASingleton<GameSettings>.Instance.EnableTileCaching;
		string cacheDir = GetCacheDir();
		int tilex = tileID.Tilex;
		int tiley = tileID.Tiley;
		String parentDir = cacheDir + "/" + tilex;
		String filename = tiley + ".stile";
		String path = parentDir + "/" + filename;


		String url = null;
		// First, check cached tiles
		bool foundInCache = false;
		if (enableCache && File.Exists(path)) {
			url = new Uri(path).AbsoluteUri;
			foundInCache = true;
		}
		else 
		{
			if(TASingleton<GameSettings>.Instance.MovementMode != NavSourceEnum.GENERATED)
			{
				// The server groups tiles by the last two digits of each coordinate, zero-padded:
				// tilex 12345 gives folder 45, and tilex 7 gives 07.
				int tilexmode = tilex%100;
				int tileymode = tiley%100;
				url = "http://" + TASingleton<GameSettings>.Instance.ServerIP + ":8080/byw/256/18/" 
				+ tilexmode.ToString("D2") + "/" 
				+ tilex + "/" 
				+ tileymode.ToString("D2") + "/" 
				+ tiley + ".stile";
				foundInCache = false;
			}
		}	

		// When no cached file exists in GENERATED mode, url stays null, nothing is fetched and
		// IsDone stays false.
		if(url != null)
		{
			www = new WWW(url);
			yield return www;
			while (!www.isDone) {
				yield return null;
			}
			
			stile = www.bytes;
			bool downloadFailed = !string.IsNullOrEmpty(www.error);
			www.Dispose();
			mIsDone = true;
			
			// Only fresh, error-free, non-empty downloads are cached; cache hits are not
			// rewritten.
			if (enableCache && !foundInCache && !downloadFailed) {
				if(stile != null && stile.Length > 0)
					MagicThread.Start (SaveImageToCache (parentDir, path, stile));
			}
		}
	}
	
	private IEnumerator SaveImageToCache(String parentDir, String path, byte[] stile) {
		if (!Directory.Exists(parentDir))
			Directory.CreateDirectory(parentDir);
		
		// Writing to a .tmp file and then moving it means the final path only appears once the
		// bytes are fully written.
		String tempPath = path + ".tmp";
		FileStream fs = new FileStream(tempPath, FileMode.Create);
		fs.Write(stile, 0, stile.Length);
		fs.Close();
		File.Move(tempPath, path);

		
		yield return null;
	}
}
