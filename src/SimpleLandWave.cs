/*
 * Default land wave for a stage. On stage init it reloads the level profile's music when needed
 * and resets its counter; each PrepareWave resets camera and GUI, resumes driving and configures
 * the car and obstacle spawners from the current level profile. StartWave starts car, obstacle and
 * roof-shooter spawning unless a debug switch disables enemies, and WrapUpWave stops all three. It
 * is not time limited, so the manager schedules no timed wrap-up for it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleLandWave : Wave {
    int numberInCurrentStage;

    public override void InitializeForStage() {
        // Drops any Invoke still pending on this component from the previous stage.
        CancelInvoke();
        numberInCurrentStage    = 0;

        // Reloads only when no clip is held or its name differs from the profile's defaultMusic,
        // so the same track across stages is kept loaded.
        if (BGMusic == null || BGMusic.name != TASingleton<LevelManager>.Instance.GetCurrentLevelProfile().defaultMusic) {
            if (BGMusic != null) {
                // The old clip is unloaded before being replaced so two tracks are not held at
                // once.
                Resources.UnloadAsset(BGMusic);
            }
            BGMusic    = Resources.Load<AudioClip>("BGMusic/" + TASingleton<LevelManager>.Instance.GetCurrentLevelProfile().defaultMusic);
        }
    }

    public override void PrepareWave() {
        numberInCurrentStage++;

        string currentSpeedMessage    = "Current speed " + TASingleton<GameSettings>.Instance.CarSpeedKPH + " KPH";

        float remainingDistanceInKm = TASingleton<Navigator>.Instance.GetRemainingStageDistance();
        // Above 1 km it shows one decimal, else whole metres: 2.34 gives "2.3 KM" and 0.75 gives
        // "750 Meters".
        string remainingDistance = remainingDistanceInKm > 1 ? remainingDistanceInKm.ToString("f1") + " KM" : (remainingDistanceInKm * 1000).ToString("f0") + " Meters";

        Car car    = TASingleton<GameStaticConfigurator>.Instance.GetCar().GetComponent<Car>();

        ApplyDefaultCameraPosition();
        TASingleton<WeaponManager>.Instance.isInterceptionMode    = false;

        TASingleton<GUIProxy>.Instance.weaponsPanel.Show();
        
        car.SwitchToDefaultView();
        car.ContinueDriving();

        float speed    = car.GetMovementSpeed();
        speed = TASingleton<GameSettings>.Instance.CarSpeedKPH;

        // The level's speed add-on is rounded to a whole number before being handed to the
        // spawner.
        TASingleton<GeneralCarSpawner>.Instance.globalSpeedAddition    = Mathf.RoundToInt(TASingleton<LevelManager>.Instance.GetMoveableSpeedAddOn());

        List<Moveable> filteredEnemies        = new List<Moveable>();
        string singleEnemyCarType = TASingleton<LevelManager>.Instance.GetCurrentLevelProfile().singleEnemyCarType;
        foreach (Moveable enemy in TASingleton<GeneralCarSpawner>.Instance.allCarPrefabs) {
            // With no single car type in the profile, prefabs are filtered by level; otherwise
            // only prefabs whose name matches exactly are kept, whatever their level.
            if (string.IsNullOrEmpty(singleEnemyCarType)) {
                if (enemy.GetComponent<Enemy>().initialLevel <= TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel()) {
                    filteredEnemies.Add(enemy);
                }
            } else {
                if (enemy.name == singleEnemyCarType) {
                    filteredEnemies.Add(enemy);
                }
            }
        }
        TASingleton<GeneralCarSpawner>.Instance.spawnableCars       = new List<Moveable>(filteredEnemies);
        TASingleton<GeneralCarSpawner>.Instance.carsPerSpawn        = 1;
        TASingleton<GeneralCarSpawner>.Instance.spawnInterval       = TASingleton<LevelManager>.Instance.GetMoveableSpawnInterval();
        TASingleton<GeneralCarSpawner>.Instance.spawnOnlyOnce       = false;
        // Unlike the front attack wave, cars may come from behind the player's car here.
        TASingleton<GeneralCarSpawner>.Instance.allowComingFromBehindMainCar   = true;

        List<GameObject> obstacles        = new List<GameObject>();
        foreach (GameObject obj in TASingleton<ObstacleSpawner>.Instance.hidingObjPrefabs) {
            if (obj.GetComponent<Enemy>().initialLevel <= TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel()) {
                obstacles.Add(obj);
            }
        }
        // Obstacles unlock by the same calculated-level rule as cars.
        TASingleton<ObstacleSpawner>.Instance.spawnablePrefabs    = obstacles;
    }

    public override void StartWave() {
        if (!TASingleton<DebugManager>.Instance.disableEnemies) {
            TASingleton<ObstacleSpawner>.Instance.StartSpawning();
            TASingleton<GeneralCarSpawner>.Instance.StartSpawning();
            RoofShooterContainer.StartSpawning();
        }
    }

    public override void ApplyDefaultCameraPosition() {
        // The profile chooses front or game camera; the return keeps the game position from
        // overriding the front one.
        if (TASingleton<LevelManager>.Instance.GetCurrentLevelProfile().useFrontCamera) {
            Camera.main.transform.parent.GetComponent<CameraPositioning>().SendToFrontPosition();
            return;
        }
        Camera.main.transform.parent.GetComponent<CameraPositioning>().SendToGamePosition();
    }

    public override void WrapUpWave() {
        TASingleton<ObstacleSpawner>.Instance.StopSpawning();
        TASingleton<GeneralCarSpawner>.Instance.StopSpawning();
        RoofShooterContainer.StopSpawning();
    }

    public override bool IsTimeLimited() {
        return false;
    }

    public override bool SupportsShield() {
        return true;
    }

    public override AudioClip GetBackgroundMusic() {
        return BGMusic;
    }

}
