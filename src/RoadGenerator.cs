/*
 * Builds game objects for road segments. Once the game is running it spreads the work over frames;
 * before that it does it in one pass. Generate builds each segment that lacks an object, using the
 * layer table and a randomly chosen road material, and may add a crosswalk or street text. Before
 * the game is ready, it also connects neighbours. Dispose returns segment objects to the pool.
 * Both set busyProcessing while working, and GenerateNow waits on it when the game is ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton implementation of the road generation module.
/// </summary>
public class RoadGenerator : TASingleton<RoadGenerator>
{
	public float tileWidth = 128f;
	public int initialPoolSize = 100;
	public Material[] roadMaterials;
	public Material[] roadMaterials_snow;

    public bool createCrossWalks = true;
    public bool createStreetText = true;
    public bool busyProcessing;

    private List<GameObject> combinGO = new List<GameObject>(50);
    private int selectedMaterial;
    private bool useSnowTexture;
    private const float CROSSWALK_HIGHT = 1f;
    /// <summary>
    /// Eight layers, from the narrow top line down to the full-width shoulders. meshWidth starts as
    /// a fraction of tileWidth, and heights fall by 0.1 per layer.
    /// </summary>
    private RoadLayerDef[] roadLayers = new RoadLayerDef[] {
			new RoadLayerDef() { layerName = "SepLine", layerHeight = 0.8f, meshWidth = 0.08f },
			new RoadLayerDef() { layerName = "Asphault1", layerHeight = 0.7f, meshWidth = 0.28f },
			new RoadLayerDef() { layerName = "Asphault2", layerHeight = 0.6f, meshWidth = 0.40f },
			new RoadLayerDef() { layerName = "Asphault3", layerHeight = 0.5f, meshWidth = 0.531f },
			new RoadLayerDef() { layerName = "Yellow", layerHeight = 0.4f, meshWidth = 0.562f },
			new RoadLayerDef() { layerName = "Asphault2", layerHeight = 0.3f, meshWidth = 0.626f },
			new RoadLayerDef() { layerName = "Sidewalk", layerHeight = 0.2f, meshWidth = 0.93f },
			new RoadLayerDef() { layerName = "Shoulders", layerHeight = 0.1f, meshWidth = 1f }
	};


	void Start()
	{
        // Converts fractions to world widths once: with the default tileWidth, Sidewalk becomes
        // 0.93 × 128 = 119.04.
        for (int i = 0; i < roadLayers.Length; i++)
            roadLayers[i].meshWidth *= tileWidth;
	}

	public void SetSnowTerrain()
	{
		useSnowTexture = true;
	}

	public void SetNormalTerrain()
	{
		useSnowTexture = false;
	}

	public void Init4GameScene()
	{
		// The index is only valid for the array picked here, so set the terrain before calling
		// this. Generate reads the same array by the same flag.
		if (useSnowTexture)
			selectedMaterial = Random.Range(0, roadMaterials_snow.Length);
		else
			selectedMaterial = Random.Range(0, roadMaterials.Length);
	}

	public void RunAfterRestartGameScene()
	{
		Init4GameScene();
	}

    public IEnumerator GenerateNow(ICollection<RoadPieceGameObject> newSegments, int tilex, int tiley, bool activateGameObject)
	{
        // Waits only while the game is ready. Before that, calls go through even while busy.
        while (busyProcessing && TASingleton<GameWorldController>.Instance.gameReady)
            yield return null;

        // If it's the first tile we can wait to generate it all.
        if (TASingleton<GameWorldController>.Instance.gameReady)
            StartCoroutine(Generate(newSegments, tilex, tiley, activateGameObject));
        else
            yield return StartCoroutine(Generate(newSegments, tilex, tiley, activateGameObject));
	}

    public IEnumerator Dispose(ICollection<RoadPieceGameObject> segments)
    {
        busyProcessing = true;

        foreach (RoadPieceGameObject roadSeg in segments)
        {
            if (roadSeg.goMain != null)
            {
                GameServerProxy.getPoolManager().returnGameObject(roadSeg.goMain);
                // Cleared so a later Generate rebuilds this segment.
                roadSeg.goMain = null;

                // Note: Do it in order to not generate too fast and to reduce main thread peaks and lower frame rates!
                yield return null;
            }
        }

        busyProcessing = false;

        yield return null;
    }

    public IEnumerator Generate(ICollection<RoadPieceGameObject> newSegments, int tilex, int tiley, bool activateGameObject)
    {
		busyProcessing = true;

        int i = 0;
		foreach (RoadPieceGameObject segment in newSegments)
		{
			// Segments that already have an object are left untouched but still count toward the
			// per-frame pacing below.
			if (segment.goMain == null)
			{
				segment.GenerateGameObject(roadLayers, useSnowTexture ? roadMaterials_snow[selectedMaterial] : roadMaterials[selectedMaterial], tileWidth, tilex, tiley);

				GameObject crosswalk = segment.goMain.FindChild ("Crosswalk");
				GameObject roadText = segment.goMain.FindChild ("RoadText");
				
				bool hasCrosswalk = false;
                bool hasRoadText = false;
				
				if(segment.length > 120)
				{
					// A segment longer than 120 gets a crosswalk with chance 1/5 below length 150,
					// otherwise 1/3; if not, it gets street text with chance 1/2. For length 140
					// with both options on, that gives 1/5 crosswalk and 4/5 × 1/2 = 2/5 text.
					int option = (segment.length < 150) ? 5 : 3;
					if (Random.Range (0, option) == 0) {
						// With createCrossWalks off, this branch adds nothing and does not fall
						// through to text.
						if (createCrossWalks)
                        {
							// Placed at height 1, within a third of the length either side of the
							// segment centre.
							crosswalk.transform.localPosition = new Vector3 (0, CROSSWALK_HIGHT, Random.Range (-segment.length / 3, segment.length / 3));
							crosswalk.transform.localRotation = Quaternion.identity;
							hasCrosswalk = true;
						}
					} else {
                        if (createStreetText)
                        {
                            int option2 = 2;
                            if (Random.Range(0, option2) == 0)
                            {
                                roadText.GetComponent<TextMesh>().text = segment.DisplayText;
                                roadText.transform.localEulerAngles = new Vector3(90, 0, 90);
                                roadText.transform.localPosition = new Vector3(0, CROSSWALK_HIGHT, Random.Range(-segment.length / 3, segment.length / 3));
                                hasRoadText = true;
                            }
                        }
					}
				}
				
				// Both children are set every time, so one not chosen here is hidden.
				crosswalk.SetActive (hasCrosswalk);
				roadText.SetActive (hasRoadText);
			}

            // Once the game is running, each segment gets its own frame.
            if (TASingleton<GameWorldController>.Instance.gameReady)
            {
                yield return null;
            }
        }

        if (TASingleton<GameWorldController>.Instance.gameReady)
        {
            yield return null;
        }

        i = 0;
        // Neighbours are connected only on the pre-game pass, after all segments have been built.
        if (!TASingleton<GameWorldController>.Instance.gameReady)
        {
            ICollection<RoadPieceGameObject> segsToFix = newSegments;
            foreach (RoadPieceGameObject segment in segsToFix)
            {
                if (segment.goMain != null)
                {
                    segment.ConnectNeighbours();
                }
                if (TASingleton<GameWorldController>.Instance.gameReady)
                {
                    yield return null;
                }
            }
        }

        if (TASingleton<GameWorldController>.Instance.gameReady)
        {
            yield return null;
        }

        // The flag is cleared before the last yield, so GenerateNow can proceed from the next
        // frame.
        busyProcessing = false;
        yield return null;
    }
}
