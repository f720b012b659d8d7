/*
 * Holds the weather definitions and applies the chosen one to rendering and effects. The object
 * persists across scenes, and any later copy destroys itself in Awake. SetCurrentWeather picks a
 * definition by id, falling back to the first, plus a random full-screen effect index.
 * Init4GameScene switches terrain and roads to snow or normal, then calls ChangeWeather to set
 * ambient light, fog, the sky dome and the in-game effect. UpdateEffects2D keeps a menu copy of
 * the effect outside the game. The game-stop event destroys the in-game effect.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WeatherDef {
	public string id;
	public string displayName;
	public WeatherClouds clouds;
	public WeatherSeason season;
	public TimeofDay time;
	public int fogStart;
	public int fogEnd;
	public Color ambientColor;
	public string[] skyDomeMaterials;
	public string[] FSEffect;
	public bool attachEffectToCar = true;
	
	public bool HasFSEffects()
	{
		return FSEffect != null && FSEffect.Length>0;
	}
}

public class WeatherGen : TASingleton<WeatherGen> {
    /// <summary>
    /// Being static, the flag survives scene loads: the first instance is kept and later ones are
    /// destroyed.
    /// </summary>
    protected static bool created = false;
    private void Awake() {
        if(!created) {
            DontDestroyOnLoad(gameObject);
            created = true;
        } else {
            Destroy(gameObject);
        }
    }
	// Use this for initialization
	void Start () {
	}
	
	public TimeofDay curTime;
	public Color nightFogColor;
	public GameObject[] lightningSprites;
	private GameObject carGO;
	private GameObject fsEffectGO;
	
	public WeatherDef curWeather;			// to be set in Title Scene
	private WeatherDef lastWeather;
	
	/// <summary>
	/// Index into curWeather.FSEffect, chosen only in SetCurrentWeather and reused by ChangeWeather
	/// and UpdateEffects2D.
	/// </summary>
	private int effectID;
	
	private GameObject fsMenusEffectGO;
	
	private bool gamestop;
	
	public WeatherDef[] weatherDefs;
	
	// called at the beginning of the scene (only once)
	public void SetCurrentWeather(string id) {
		curWeather = FindWeatherByID(id);
		
		// An unknown id falls back to the first definition, so weatherDefs must be non-empty.
		if(curWeather == null) {
			curWeather = weatherDefs[0];
		}
		
		if(curWeather.HasFSEffects()) {
			effectID = Random.Range(0, curWeather.FSEffect.Length);
		}
		
		UpdateEffects2D();
	}
	
	/// <summary>
	/// Linear search returning the first match, or null when none matches.
	/// </summary>
	public WeatherDef FindWeatherByID(string id) {
		WeatherDef found = null;
		foreach(WeatherDef w in weatherDefs) {
			if(w.id == id) {
				found = w;
				break;	
			}
		}
		return found;
	}
	
	// called whenever we start the game scene
	public void Init4GameScene() {
		if(curWeather == null) {
			curWeather = weatherDefs[0];
		}
		gamestop = false;
		// Need to initialise light and fog settings etc
		carGO = GameObject.Find("Car");
		if(curWeather.season == WeatherSeason.WINTER_SNOW) {
			TASingleton<TerrainGen>.Instance.SetSnowTerrain();
			TASingleton<RoadGenerator>.Instance.SetSnowTerrain();
		} else {
			TASingleton<TerrainGen>.Instance.SetNormalTerrain();
			TASingleton<RoadGenerator>.Instance.SetNormalTerrain();
		}
		ChangeWeather(curWeather);
	}
	
	public void RunAfterRestartGameScene() {
		// need to redo the weather stuff here, because we've just restarted the game scene!
		Init4GameScene();
	}
	
	void On_GameReady() {
	}
	
	public void UpdateEffects2D() {
		bool gen2d = !TASingleton<GameDirector>.Instance.IsInGame() && curWeather.HasFSEffects();
		if(gen2d) {
			// The instance is renamed to its effect name, so this comparison detects whether the
			// right effect is already shown and avoids reinstantiating it on every call.
			if(fsMenusEffectGO == null || fsMenusEffectGO.name != curWeather.FSEffect[effectID]) {
				if(fsMenusEffectGO != null) {
					Destroy(fsMenusEffectGO);	
				}
				fsMenusEffectGO = (GameObject)Instantiate(Resources.Load<GameObject>("2DEffects/"+curWeather.FSEffect[effectID]));
				fsMenusEffectGO.name = curWeather.FSEffect[effectID];
				fsMenusEffectGO.transform.parent = transform;
			}
		} else if(!gen2d && fsMenusEffectGO != null) {
			Destroy(fsMenusEffectGO);	
		}
	}
	
	void Update() {
		// Keeps the effect 350 units above the car every frame.
		if(fsEffectGO != null && curWeather.attachEffectToCar) {
			fsEffectGO.transform.position = carGO.transform.position + Vector3.up*350;
		}
	}
	
	IEnumerator SpawnLightning(float wait) {
		
		while(this != null) {
			GameObject go = Utility.NewInstance(lightningSprites[UnityEngine.Random.Range(0, lightningSprites.Length)], Vector3.zero, TASingleton<_ObjLocator>.Instance.topLayer, null);
			// x falls within the screen width less 100 on each side and y is at the top edge. The
			// integer overload of the delay gives whole seconds from 7 to 16.
			go.transform.localPosition = new Vector3(UnityEngine.Random.Range((-TASingleton<GameSettings>.Instance.ScreenWidth/2)+100, (TASingleton<GameSettings>.Instance.ScreenWidth/2)-100),(TASingleton<GameSettings>.Instance.ScreenHeight/2), 5);
			yield return new WaitForSeconds(UnityEngine.Random.Range(7,17));
		}
	}
	
	public void ChangeWeather(WeatherDef newWeather) {
		lastWeather = newWeather;
		RenderSettings.ambientLight = newWeather.ambientColor;
		RenderSettings.fogStartDistance = newWeather.fogStart;
		RenderSettings.fogEndDistance = newWeather.fogEnd;
		// The coroutine runs to its first yield immediately, so if the dome already exists its fog
		// colour is set before the night check below, and nightFogColor then replaces it.
		StartCoroutine(SetSkyDome(newWeather.skyDomeMaterials));
		
		if(newWeather.time == TimeofDay.NIGHT) {
			RenderSettings.fogColor = nightFogColor;
		}
		
		DetonatorFlash.ambientColor = RenderSettings.ambientLight;
		
		if(newWeather.HasFSEffects()) {
			// The spawn position is decided by curWeather, not newWeather, and carGO must be found
			// when the effect is attached to the car.
			fsEffectGO = Utility.NewInstance(Resources.Load<GameObject>("2DEffects/"+newWeather.FSEffect[effectID]), curWeather.attachEffectToCar?carGO.transform.position:Vector3.zero,"WEATHER");
		}
		UpdateEffects2D();
	}
	
	/// <summary>
	/// Polls every 0.2 s until a SkyDome exists, then applies a random material and copies its
	/// _FogColor to the fog and camera background. materials must be non-empty.
	/// </summary>
	IEnumerator SetSkyDome(string[] materials) {
		GameObject dome;
		do {
			dome = GameObject.Find("SkyDome");
			if(dome!= null)
			{
				string skydomemat = materials[Random.Range(0, materials.Length)];
				Material skydomeMaterial = Resources.Load<Material>("Weather/"+skydomemat);
				dome.renderer.material = skydomeMaterial;
				RenderSettings.fogColor = dome.renderer.material.GetColor("_FogColor");
				Camera.mainCamera.backgroundColor = RenderSettings.fogColor;
			}
			yield return new WaitForSeconds(0.2f);
		} while(dome == null);
	}
	
	public void OnApplicationQuit() {
	}
	
	/// <summary>
	/// Converts 0–255 channels to 0–1; for example, (255, 128, 0) becomes (1, about 0.502, 0).
	/// </summary>
	private Color MakeColor(float r, float g, float b) {
		return new Color(r/255f, g/255f, b/255f);
	}
	
	public void On_GameStop() {
		gamestop = true;
		if(fsEffectGO != null) {
			Destroy(fsEffectGO);	
		}
	}
	
#region Event Handling
	/// <summary>
	/// Handlers are added here and removed in both OnDisable and OnDestroy; removing a delegate
	/// that is absent has no effect.
	/// </summary>
	void OnEnable()
	{
		GameManager.On_GameStop += On_GameStop;
		
		GameWorldController.On_GameReady += On_GameReady;
	}
	
	void OnDisable()
	{
		GameManager.On_GameStop -= On_GameStop;

		GameWorldController.On_GameReady -= On_GameReady;
	}
	
	void OnDestroy()
	{
		GameManager.On_GameStop -= On_GameStop;

		GameWorldController.On_GameReady -= On_GameReady;
	}
#endregion
}
