using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class serves as a bundle manager (following singleton structure) for the steps previous to when the user has control of the hero in the game.
/// </summary>
public class WorldSetupManager : TASingleton<WorldSetupManager>
{
    //used as a safety measure
    private static bool created = false;

    /// <summary>
    /// Only the first instance survives scene loads; any later copy destroys itself so only one
    /// manager runs.
    /// </summary>
    void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad(gameObject);
            created = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Init4GameScene()
    {
        // Prepare World Props data
        StartCoroutine(PrepareWorld());
    }

    public void RunAfterRestartGameScene()
    {
        Init4GameScene();
    }

    // Method to destroy all game objects spawned in the stage
    public void CleanWorld()
    {
        // Stop all objects from the object pool
        GameServerProxy.getPoolManager().returnAllGOs();

        WorldSetupData worldSetupData = TASingleton<InGameWorldBuilder>.Instance.WorldSetupData;

        if (worldSetupData != null)
        {
            // Release resources
            worldSetupData.ReleaseResources();

            // Clearing loaded stage data
            TASingleton<PreGameWorldBuilder>.Instance.ClearWorldData();
            TASingleton<InGameWorldBuilder>.Instance.WorldSetupData = null;
        }

        GameServerProxy.getPoolManager().restart();
    }

    private IEnumerator PrepareWorld()
    {
        // Make sure music/fx does not break good cutscene experience
        TASingleton<SoundManager>.Instance.SetSoundEffectsEnabled(false);

        // The short waits give the scene a moment before the pool readiness is checked.
        yield return new WaitForSeconds(0.5f);

        // Wait for the pool manager to load all the prefabs
        while (!TASingleton<GameWorldController>.Instance.IsPoolReady())
        {
            // Wait each half a second till the pool is not ready
            yield return new WaitForSeconds(0.5f);
        }

        // Prepare the navigator to contain all the writhe points related to the stage
        TASingleton<Navigator>.Instance.PrepareNavigation();

        // Prepare map --> more specific... / Prepare all possible the meeks, vertexes...
        yield return StartCoroutine(TASingleton<PreGameWorldBuilder>.Instance.PrepareWorldForGame());
        
        // The in-game builder must hold the world data before the initial region is spawned, since
        // tiles are enabled through it.
        TASingleton<InGameWorldBuilder>.Instance.WorldSetupData = TASingleton<PreGameWorldBuilder>.Instance.GetWorldData();

        // Generate objects which do not need a update
        yield return StartCoroutine(TASingleton<PreGameWorldBuilder>.Instance.SpawnInitialRegion());
        
        // Load primordial enemy prefabs into the scene to possibly minimize pop...
        yield return new WaitForSeconds(0.1f);
        // Warm-up runs after the initial spawn so its progress step is the last one before the
        // world is reported as loaded.
        yield return StartCoroutine(TASingleton<PreGameWorldBuilder>.Instance.WarmUpPoolObjects());
        yield return null;

        TASingleton<SoundManager>.Instance.SetSoundEffectsEnabled(true);

        // World build done, tell the game world controller / world controller that the world is loaded and good to go
        TASingleton<GameWorldController>.Instance.GameWorldInitiaited();
        // The update loop starts only once the world has been reported as ready.
        TASingleton<InGameWorldBuilder>.Instance.StartWorldUpdateLoop();
    }
}
