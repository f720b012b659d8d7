/*
 * Loads route packages into in-memory lookups. LoadPackage can first unpack a zip, stored as a
 * Resources TextAsset, into Unity's persistent data path. ExtractZipFile sets direxists once it
 * writes a file, and the identifier folder is scanned only while direxists is true. The
 * LoadPackage(DirectoryInfo) coroutine deserializes each file there as a RoutePackageDTO, fills
 * stileStorage, singleColorTiles, tileImages and routeStorage, then sets loadingstate. The lookup
 * methods read those dictionaries, and GetRoadmapById turns a tile's road points into a connection
 * map in client-world coordinates. Progress and errors build up as text in debugLogger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using c4.world.entities;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class EnrichmentLoader
{
	/// <summary>
	/// Set by LoadPackage to the directory it scans; it is "None" before that and after Reset.
	/// </summary>
	public string package = "None";
	public string storagepath = "None";
	public string debugLogger = string.Empty;
	/// <summary>
	/// Keyed by a tile ID built from each STileDTO's tx and ty; when an ID repeats, the first DTO
	/// loaded is kept.
	/// </summary>
	protected Dictionary<MapTileID, STileDTO> stileStorage;
	protected Dictionary<RouteEnum, RouteDef> routeStorage;
	/// <summary>
	/// Holds tiles whose image is a single colour code; each of these IDs also gets a one-byte
	/// entry in tileImages.
	/// </summary>
	protected Dictionary<MapTileID, int> singleColorTiles;
	protected Dictionary<MapTileID, byte[]> tileImages;
	public int numberOfTilesCommands = 0;
	public int loadedFiles = 0;
	/// <summary>
	/// Set only by ExtractZipFile after it writes a file entry, and cleared only by Reset. It can
	/// therefore still be true from an earlier extraction when LoadPackage runs with loadPattern
	/// false.
	/// </summary>
	public bool direxists = false;
	public int tilesloaded = 0;
	/// <summary>
	/// Points to the same persistent tiles folder that MapTileImageLoader caches into; it is set
	/// again on each LoadPackage.
	/// </summary>
	public string tilescachepath = string.Empty;


	// ===========================================================
	// Constructors
	// ===========================================================

	public EnrichmentLoader()
	{
		stileStorage = new Dictionary<MapTileID, STileDTO>();
		routeStorage = new Dictionary<RouteEnum, RouteDef>();
		singleColorTiles = new Dictionary<MapTileID, int>();
		tileImages = new Dictionary<MapTileID, byte[]>();
		loadingstate = false;
	}

	/// <summary>
	/// The indexer throws KeyNotFoundException for an unknown ID, so check ContainsKey first.
	/// </summary>
	public STileDTO GetSTileDTO(MapTileID id)
	{
		return stileStorage[id];
	}

	public bool ContainsKey(MapTileID id)
	{
		return stileStorage.ContainsKey(id);
	}

	public bool ContainsKey(RouteEnum id)
	{
		return routeStorage.ContainsKey(id);
	}

	/// <summary>
	/// Throws KeyNotFoundException for a route type that was never loaded.
	/// </summary>
	public RouteDef GetRouteDefById(RouteEnum id)
	{
		return routeStorage[id];
	}

	/// <summary>
	/// Checks the same tile dictionary as ContainsKey(MapTileID). A true result does not promise
	/// road points; GetRoadmapById reports their absence by returning null.
	/// </summary>
	public bool ContainsRoadmapKey(MapTileID id)
	{
		return stileStorage.ContainsKey(id);

	}

	public bool IsSingleColorTile(MapTileID id)
	{
		return singleColorTiles.ContainsKey(id);
	}

	public int GetTileSingleColor(MapTileID id)
	{
		return singleColorTiles[id];
	}
	/// <summary>
	/// Only the tile and route dictionaries are replaced here; singleColorTiles and tileImages keep
	/// their entries until the next LoadPackage clears them.
	/// </summary>
	public void Reset()
	{
		stileStorage = new Dictionary<MapTileID, STileDTO>();
		routeStorage = new Dictionary<RouteEnum, RouteDef>();
		loadingstate = false;
		numberOfTilesCommands = 0;
		loadedFiles = 0;
		package = "None";
		direxists = false;
		storagepath = "None";
		debugLogger = string.Empty;
		tilesloaded = 0;
		tilescachepath = string.Empty;
		loadingstate = false;

	}

	/// <summary>
	/// Returns null when the tile is unknown or has no road point list. Each point and each of its
	/// connections is translated by MapUtils.TranslateToClientWorld with the given offset and
	/// placed on the y = 0 plane, with the translated y becoming z.
	/// </summary>
	public RouteConnectionMap GetRoadmapById(MapTileID id, TAPoint offset)
	{
		RouteConnectionMap map = null;
		if (stileStorage.ContainsKey(id))
		{
			List<STileDTO.RoutePointDTO> rlist = stileStorage[id].roadpoint;
			if (rlist != null)
			{
				map = new RouteConnectionMap();
				foreach (STileDTO.RoutePointDTO pDTO in rlist)
				{
					TAPoint mt = new TAPoint(pDTO.x, pDTO.z);
					TAPoint uc = MapUtils.TranslateToClientWorld(mt, offset);
					Vector3 v = new Vector3((float)uc.x, 0, (float)uc.y);
					ICollection<RouteConnection> rc = new HashSet<RouteConnection>();
					foreach (STileDTO.RouteConnectionDTO cto in pDTO.connection)
					{
						TAPoint cmt = new TAPoint(cto.x, cto.z);
						TAPoint cuc = MapUtils.TranslateToClientWorld(cmt, offset);
						Vector3 cv = new Vector3((float)cuc.x, 0, (float)cuc.y);
						rc.Add(new RouteConnection(cv, cto.elemText));
					}
					// Debug.Break pauses the editor when two road points translate to the same
					// position, just before that position is added again.
					if (map.ContainsKey(v))
					{
						Debug.Break();
					}
					
					map.Add(v, rc);

				}
			}
		}
		return map;
	
	}


	/// <summary>
	/// Clears the image and colour lookups and the target folder. It does not clear stileStorage or
	/// routeStorage; only Reset does that, so those keep entries from earlier packages.
	/// </summary>
	public void LoadPackage(string identifier = "", bool loadPattern = false)
	{
		tilescachepath = GetTilesDir();
		bool enableCache = TASingleton<GameSettings>.Instance.EnableTileCaching;
		string cacheDir = GetCacheDir();
		tileImages.Clear();
		singleColorTiles.Clear();
		// With an empty identifier this path is the persistent data root plus a slash, so the
		// whole root is deleted and recreated. With loadPattern false the folder is left empty and
		// the later scan finds no files.
		ClearDir(cacheDir + "/" + identifier);
		if (loadPattern)
		{
			string query = identifier;
			AddDebugMessages(" load file " + query);

			// identifier also serves as the Resources path of the zip asset. Entries are extracted
			// under the persistent data root, so the non-recursive scan below sees only entries
			// whose zip path lies in the identifier folder.
			TextAsset ta = Resources.Load(query) as TextAsset;
			if (ta != null)
			{
				AddDebugMessages(" Asset loaded ");
				Stream destr = new MemoryStream(ta.bytes);
				AddDebugMessages(" Zip openning to " + cacheDir);
				ExtractZipFile(destr, cacheDir);
				destr.Close();
			}
			else
			{
				AddDebugMessages(" Cant upload file  !! " + cacheDir);
			}

		}

		if (direxists)
		{
			if (identifier != string.Empty)
				cacheDir = cacheDir + "/" + identifier;
			AddDebugMessages(" Load cache files  !! " + cacheDir);
			package = cacheDir;

			DirectoryInfo dir = new DirectoryInfo(cacheDir);
			// Nothing is loaded when tile caching is disabled, and loadingstate then stays false.
			if (enableCache && dir.Exists)
			{
				AddDebugMessages(" Load Package ");
				// Unity runs a coroutine up to its first yield inside StartCoroutine, and the
				// whole load happens before that yield, so the lookups are filled when this call
				// returns.
				TASingleton<GameManager>.Instance.StartCoroutine(LoadPackage(dir));
			}
		}
		else
		{
			AddDebugMessages(" Zipped file was not opened!! ");
		}

	}
	/// <summary>
	/// Wraps each message in " # " markers; the string keeps growing until Reset empties it.
	/// </summary>
	public void AddDebugMessages(string message)
	{
		debugLogger += " # ";
		debugLogger += message;
		debugLogger += " # ";

	}

	private static string GetCacheDir()
	{
		return Application.persistentDataPath;
	}
	private static string GetEnrichDir()
	{
		return GetCacheDir() + "/enrich";
	}
	private static string GetTilesDir()
	{
		return GetCacheDir() + "/tiles";
	}
	private static string GetExtractDir()
	{
		return GetCacheDir() + "/files";
	}
	/// <summary>
	/// Deletes everything under the persistent data path, including the tiles and enrich folders,
	/// then recreates the directory empty.
	/// </summary>
	public static void ClearCache()
	{


		DirectoryInfo dir = new DirectoryInfo(GetCacheDir());

		if (dir.Exists)

		{

			dir.Delete(true);

		}
		dir.Create();
	}
	/// <summary>
	/// The recursive delete removes all contents, and the folder is then recreated so callers can
	/// write into it.
	/// </summary>
	public static void ClearDir(string path)
	{


		DirectoryInfo dir = new DirectoryInfo(path);

		if (dir.Exists)

		{

			dir.Delete(true);

		}
		dir.Create();
	}
	/// <summary>
	/// Set true by the loading coroutine once its file loop ends, whether or not an exception
	/// occurred; the constructor and Reset clear it.
	/// </summary>
	public bool loadingstate = false;
	/// <summary>
	/// Reads each file in dir as a serialized RoutePackageDTO, ignoring subfolders. Any exception,
	/// whether from a bad file, an unknown route name or a duplicate key, is caught once and ends
	/// the loop. Files after it are skipped, while earlier ones stay loaded.
	/// </summary>
	private IEnumerator LoadPackage(DirectoryInfo dir)
	{

		try
		{
			FileInfo[] list = dir.GetFiles();
			foreach (FileInfo f in list)
			{
				AddDebugMessages(" Found file name " + f.Name);
				FileStream fs = f.OpenRead();

				RoutePackageDTO package = (RoutePackageDTO)(new WorldProtosSerializer()).Deserialize(fs, null, typeof(RoutePackageDTO));
				fs.Close();


				string exportpath = tilescachepath + "/";
				foreach (STileDTO stile in package.stile)
				{
					MapTileID id = new MapTileID(stile.tx, stile.ty, 15, 1);

					if (!stileStorage.ContainsKey(id))
					{
						stileStorage.Add(id, stile);
					}
					// A colour code of zero or more marks a single-colour tile, and its image
					// entry is that code as one byte. The byte cast keeps only the low 8 bits, so
					// code 300 is stored as 44. These use Add, so an ID seen before throws.
					if (stile.imageSingleColorCode >= 0)
					{
						singleColorTiles.Add(id, stile.imageSingleColorCode);
						tileImages.Add(id, new byte[] { (byte)stile.imageSingleColorCode });
					}
					// Add requires that the ID have no image entry yet, and that includes the
					// one-byte entry written just above.
					if (stile.image != null && stile.image.Length > 0)
					{
						tileImages.Add(id, stile.image);
					}
				}

				RouteDTO route = package.route;
				RouteDef routedef = new RouteDef();
				routedef.Lon = route.lon;
				routedef.Lat = route.lat;
				routedef.Name = route.displayName;
				routedef.travelType = RouteTravelType.BACK_AND_FORTH;
				// Enum.Parse is case-sensitive here and throws ArgumentException when route.name
				// matches no RouteEnum member.
				routedef.Type = (RouteEnum)Enum.Parse(typeof(RouteEnum), route.name); 
				NavLoc[] routepath = ConvertToNavLoc(route.point);
				routedef.route = routepath;
				routedef.stages = ConvertToStages(route.stage);
				// Each package's route type must be new; a RouteEnum that is already stored makes
				// Add throw.
				routeStorage.Add(routedef.Type, routedef);
				fs.Close();
				loadedFiles++;
			}
		}
		catch (Exception e)
		{
			AddDebugMessages(" Package Exception " + e.Message + " #" + e.StackTrace);
			Debug.LogException(e);
		}
		loadingstate = true;
		yield return null;
	}

	public byte[] GetCachedTileImage(MapTileID tileID)
	{
		return tileImages[tileID];
	}

	public bool HasCachedTileImage(MapTileID tileID)
	{
		return tileImages.ContainsKey(tileID);
	}
	/// <summary>
	/// Copies each stage DTO in order, passing its start and end point IDs and both display names
	/// to RouteStage.
	/// </summary>
	protected List<RouteStage> ConvertToStages(List<RouteDTO.RouteStageDTO> stagesDTO)
	{
		List<RouteStage> stages = new List<RouteStage>();
		foreach (RouteDTO.RouteStageDTO st in stagesDTO)
		{
			RouteStage rs = new RouteStage(st.stageId, st.startPointId, st.endPointId, st.targetDisplayName, st.startDisplayName);
			stages.Add(rs);
		}
		return stages;
	}
	/// <summary>
	/// Builds one NavLoc per DTO, in list order. linked is a comma-separated list of point IDs, so
	/// "4,9" gives { 4, 9 } and "4" gives { 4 }.
	/// </summary>
	public NavLoc[] ConvertToNavLoc(List<RouteDTO.NavigationPointDTO> pointsDTO)
	{
		NavLoc[] points = new NavLoc[pointsDTO.Count];
		NavLoc nv;
		int i = 0;
		foreach (RouteDTO.NavigationPointDTO pto in pointsDTO)
		{
			nv = new NavLoc();
			nv.id = pto.id;
			nv.junction = pto.junction;
			Vector3 v = new Vector3(pto.locx, pto.locy, pto.locz);
			nv.loc = v;
			String[] linkarr = pto.linked.Split(',');
			int[] linkarri = new int[linkarr.Length];
			if (linkarr.Length == 1)
			{
				// Convert.ToInt16 parses each part. An empty part throws FormatException, and a
				// value beyond the Int16 range, such as 40000, throws OverflowException.
				linkarri[0] = Convert.ToInt16(linkarr[0]);
			}
			else
			{
				int idex = 0;
				foreach (String s in linkarr)
				{
					linkarri[idex] = Convert.ToInt16(s);
					idex++;
				}
			}
			nv.linkPoints = linkarri;
			points[i] = nv;
			i++;
		}
		return points;
	}

	/// <summary>
	/// Writes each file entry under outFolder, keeping the entry's relative path and overwriting
	/// existing files; any folders the path needs are created first. Errors are logged to
	/// debugLogger and Unity and are not rethrown, so entries written before a failure remain.
	/// </summary>
	public void ExtractZipFile(Stream s, string outFolder)
	{
		ZipFile zf = null;
		try
		{
			zf = new ZipFile(s);
			foreach (ZipEntry zipEntry in zf)
			{
				if (!zipEntry.IsFile)
				{
					continue;           // Ignore directories
				}
				String entryFileName = zipEntry.Name;
				// Optionally match entrynames against a selection list here to skip as desired.
				// The unpacked length is available in the zipEntry.Size property.

				byte[] buffer = new byte[4096];     // 4K is optimum
				Stream zipStream = zf.GetInputStream(zipEntry);

				// Manipulate the output filename here as desired.
				String fullZipToPath = Path.Combine(outFolder, entryFileName);
				string directoryName = Path.GetDirectoryName(fullZipToPath);
				if (directoryName.Length > 0)
					Directory.CreateDirectory(directoryName);

				// Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size
				// of the file, but does not waste memory.
				// The "using" will close the stream even if an exception occurs.
				using (FileStream streamWriter = File.Create(fullZipToPath))
				{
					StreamUtils.Copy(zipStream, streamWriter, buffer);
				}
				// Becomes true after the first file is written and stays true even if a later
				// entry fails.
				direxists = true;
			}
		}
		catch (Exception eee)
		{
			AddDebugMessages(" Zipped Exception " + eee.Message + " #" + eee.StackTrace);
			Debug.LogException(eee);
		}
		finally
		{
			if (zf != null)
			{
				zf.IsStreamOwner = true; // Makes close also shut the underlying stream
				zf.Close(); // Ensure we release resources
			}
		}
	}

	/// <summary>
	/// path and fname are joined without a separator, so path must end with one. An existing file
	/// is left untouched. Otherwise the bytes go to a .tmp file that is then renamed, so the final
	/// name never refers to a partly written file.
	/// </summary>
	protected void ExportImageToCache(string path, string fname, byte[] image)
	{
		if (image == null)
		{
			Debug.LogWarning("EL (ExportImageToCache) no image to save " + path + "," + fname);
			return;
		}
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}

		if (File.Exists(path + fname)) return;

		string filePath = path + fname;
		string tempFilePath = filePath + ".tmp";
		// write the content to a temporary file
		FileStream fs = new FileStream(tempFilePath, FileMode.Create);
		fs.Write(image, 0, image.Length);
		fs.Close();
		// overwrite the file with the temporary file
		File.Move(tempFilePath, filePath);
	}

	public void Quit()
	{
	}
	public bool GetLoadingState()
	{
		return loadingstate;

	}
}
