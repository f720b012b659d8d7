/*
 * Starts the intro audio, which survives scene loads, then shows a splash and loads the MainMenu
 * scene three seconds later. On Android release builds that need an expansion file, it first
 * requests the file if it is absent. It then polls every half second until the file's path exists
 * and opens it through WWW before showing the splash.
 */
using System.Collections;

using UnityEngine;


public class StartupHandler : MonoBehaviour
{
	public AudioSource introAudio;
	
	public GameObject bg;
	public GameObject loadingLabel;
	public GameObject logo1;
	public GameObject logo2;
	
	public bool noObb;

	string expPath;

	private bool downloadStarted = false;
	
	void Start()
	{
		DontDestroyOnLoad(introAudio.gameObject);
		if(PlayerPrefs.GetInt("SoundOn", 1) == 1)
		{
			introAudio.Play();
		}
		

		if ((noObb) || Debug.isDebugBuild || !GooglePlayDownloader.RunningOnAndroid()) {
			LoadMainMenu();
			return;
		}

		expPath = GooglePlayDownloader.GetExpansionFilePath();
		if (expPath == null)
		{
			Debug.Log("External storage is not available!");
		}
		else
		{
			string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			if (mainPath == null)
			{
				GooglePlayDownloader.FetchOBB();
			}
            StartCoroutine(CoroutineLoadLevel());
		}
	}

	protected IEnumerator CoroutineLoadLevel()
	{
		string mainPath;
		while (true)
		{
			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			if (mainPath != null)
			{
				break;
			}
			yield return new WaitForSeconds(0.5f);
		}

		// The flag keeps the cached load from starting twice.
		if (downloadStarted == false)
		{
			downloadStarted = true;
			string uri = "file://" + mainPath;
			
			// A load error is only logged, and the menu is then not loaded.
			WWW www = WWW.LoadFromCacheOrDownload (uri, 0);
			
			yield return www;
			
			if (www.error != null) {
				Debug.LogError ("wwww error " + www.error);
			} else {
				LoadMainMenu();
			}
		}
	}

	private void LoadMainMenu() {
		// Screen sleep is turned off before the splash objects appear, and nothing here turns it
		// back on.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		bg.SetActive(true);
		logo1.SetActive(true);
		logo2.SetActive(true);
		loadingLabel.SetActive(true);
		
		Invoke("DoLoadMainMenuLevel", 3f);
	}


	void DoLoadMainMenuLevel()
	{
		Application.LoadLevel("MainMenu");
	}
}
