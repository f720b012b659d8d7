/*
 * Wave that drives the shared car and obstacle spawners: PrepareWave filters car prefabs by the
 * calculated level and sets spawn parameters, StartWave starts both spawners and WrapUpWave stops
 * them. It returns no background music, so the manager stops in-game music for it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrontAttackWave : Wave {
    public override void InitializeForStage() {
    }

    public override bool SupportsShield() {
        return true;
    }

    public override void PrepareWave() {
        float speed    = TASingleton<GameStaticConfigurator>.Instance.GetCar().GetComponent<Car>().GetMovementSpeed();
        speed = TASingleton<GameSettings>.Instance.CarSpeedKPH;
        // Combines level and difficulty: level 3 at difficulty 2 gives 3 + 10 × 1 = 13.
        int levelConstant    = TASingleton<LevelManager>.Instance.GetCurrentLevel() + 10 * (TASingleton<GameSettings>.Instance.Difficulty - 1);

        List<Moveable> filteredEnemies = new List<Moveable>();
        foreach (Moveable enemy in TASingleton<GeneralCarSpawner>.Instance.allCarPrefabs) {
            if (enemy.GetComponent<Enemy>().initialLevel <= TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel()) {
                filteredEnemies.Add(enemy);
            }
        }
        TASingleton<GeneralCarSpawner>.Instance.spawnableCars    = new List<Moveable>(filteredEnemies);
        TASingleton<GeneralCarSpawner>.Instance.carsPerSpawn    = 1;
        // Interval shrinks by 0.1 s per levelConstant and is floored at 0.5 s: 13 gives 4 − 1.3 =
        // 2.7 s, and 35 or more gives 0.5 s.
        TASingleton<GeneralCarSpawner>.Instance.spawnInterval    = Mathf.Max(4 - (0.1f * levelConstant), 0.5f);
        TASingleton<GeneralCarSpawner>.Instance.spawnOnlyOnce    = false;
        // Cars may not appear from behind the player's car in this wave.
        TASingleton<GeneralCarSpawner>.Instance.allowComingFromBehindMainCar = false;
    }

    public override void StartWave() {
        TASingleton<ObstacleSpawner>.Instance.StartSpawning();
        TASingleton<GeneralCarSpawner>.Instance.StartSpawning();
    }

    public override void WrapUpWave() {
        TASingleton<ObstacleSpawner>.Instance.StopSpawning();
        TASingleton<GeneralCarSpawner>.Instance.StopSpawning();
    }

    public override AudioClip GetBackgroundMusic() {
        return null;
    }

}
