/*
 * Fetches one map tile's PNG bytes for tileID. When caching is on, loadImage reads the cached file
 * at {Tilex}/{Tiley}.png under the persistent tiles folder. Otherwise it requests the tile over
 * HTTP from the configured server, unless the movement mode is GENERATED. After the WWW request
 * finishes, it sets Image and IsDone and passes newly downloaded bytes to MagicThread.Start to be
 * written to the cache.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;

public class MapTileImageLoader {
	
	MapTileID tileID;
	byte[] image;
	bool mIsDone;
	UnityEngine.WWW www;
	
	public MapTileImageLoader(MapTileID tileID) {
		this.tileID = tileID;
		mIsDone = false;
	}
	static long totalBytes = 0;
	public bool IsDone { get { return mIsDone; } }
	public byte[] Image { get { return image; } }

	public UnityEngine.WWW getWWW() {
		return www;
	}
	
	private static string GetCacheDir() {
		return Application.persistentDataPath + "/tiles";
	}
	
	public static void ClearCache() {
		DirectoryInfo dir = new DirectoryInfo(GetCacheDir());
		if(dir.Exists) {
			dir.Delete(true);
		}
	}
	
	public IEnumerator loadImage() {
		bool enableCache = TASingleton<GameSettings>.Instance.EnableTileCaching;
		String cacheDir = GetCacheDir();
		int tilex = tileID.Tilex;
		int tiley = tileID.Tiley;
		string parentDir = cacheDir + "/" + tilex;
		string filename = tiley + ".png";
		string path = parentDir + "/" + filename;
		bool foundInCache = false;
		string url = null;
		// When there is no cached file and the mode is GENERATED, url stays null, so nothing loads
		// and IsDone stays false.
		if (enableCache && File.Exists(path)) {
			url = (new System.Uri(path)).AbsoluteUri;
			foundInCache = true;
		} else if (TASingleton<GameSettings>.Instance.MovementMode != NavSourceEnum.GENERATED) {
			url = "http://" + TASingleton<GameSettings>.Instance.ServerIP + ":8080/tiles/256/" + "18" + "/" + tilex + "/" + tiley + ".png";
			foundInCache = false;
		}
		
		if(url != null) {
			www = new WWW (url);
			yield return www;
			// A failed request gives an empty array rather than null, and the cache step below
			// skips it.
			image = string.IsNullOrEmpty(www.error) ? www.bytes : new byte[0];

			www.Dispose();
			mIsDone = true;
			
			if (enableCache && !foundInCache && image != null && image.Length > 0) {
				MagicThread.Start(SaveImageToCache(parentDir, path, image));
			}
		}
	}
	
	/// <summary>
	/// Writes to a .tmp file and then renames it, so the cache path never holds a partly written
	/// PNG that loadImage could read.
	/// </summary>
	private IEnumerator SaveImageToCache(string parentDir, string path, byte[] image) {
		if(!Directory.Exists(parentDir)) {
			Directory.CreateDirectory(parentDir);
		}
		string tempPath = path + ".tmp";
		// write the content to a temporary file
		FileStream fs = new FileStream(tempPath, FileMode.Create);
		fs.Write(image, 0, image.Length);
		fs.Close();
		// overwrite the file with the temporary file
		File.Move(tempPath, path);
		yield return null;
	}	
}
