using c4.world.entities;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Streams;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Core;
using UnityEngine;
using J4N_utility.Util;

public class EnrichmentStore {


	public EnrichmentStore() {}
	 
	/// <summary>
	/// Uses the same /enrich folder as EnrichmentLoader.GetEnrichDir.
	/// </summary>
	private static string GetCacheDir() {
		return Application.persistentDataPath + "/enrich";
	}
	
	public static void ClearCache() {
		DirectoryInfo dir = new DirectoryInfo(GetCacheDir());
		if(dir.Exists) {
			dir.Delete(true);
		}
	}
}
