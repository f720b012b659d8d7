/*
 * Deletes the enrich folder under Unity's persistent data path; unlike EnrichmentLoader.ClearDir,
 * it does not recreate the folder.
 */
using System.IO;
using UnityEngine;

public class EnrichmentStore {


	public EnrichmentStore() {}
	 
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
