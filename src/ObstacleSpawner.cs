/*
 * Places obstacles ahead of the player along the route. StartSpawning runs DoSpawn every 2
 * seconds; each run starts a coroutine that takes the next 12 route points from the Navigator and
 * tries one point per frame until the points run out or spawning is stopped. TrySpawnObstacleOnly
 * chooses a prefab, rejects points that are used, on or near screen, or within 150 units of an
 * enemy, then takes a pooled instance, pauses its movement, skins it, turns it toward the car and
 * starts any shooter. Reset must run before spawning, since it creates usedLocations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObstacleSpawner : TASingleton<ObstacleSpawner>
{
    private bool isSpawningActive = false;

    HashSet<Vector3> usedLocations;
    private int enemiesLayerMask;

    public GameObject[] throwerPrefabs;
    public GameObject[] hidingObjPrefabs;
    public List<GameObject> spawnablePrefabs;

    /// <summary>
    /// Static flag: only the first spawner keeps itself and computes the enemy layer mask; later
    /// ones destroy their GameObject.
    /// </summary>
    private static bool created = false;

    void Awake()
    {
        if (!created)
        {
            enemiesLayerMask = (1 << LayerMask.NameToLayer("Enemies"));
            created = true;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    public void Init4GameScene()
    {
        Reset();
    }

    public void RunAfterRestartGameScene()
    {
        Reset();
    }

    private void Reset()
    {
        isSpawningActive = false;
        // Used points accumulate until the next reset, so a point never hosts a second obstacle
        // within one game.
        usedLocations = new HashSet<Vector3>();
        introducedNewEnemies = false;
    }

    void Start()
    {
    }

    // Update is called once per frame

    void Update()
    {
    }

    public void StartSpawning()
    {
        isSpawningActive = true;
        InvokeRepeating("DoSpawn", 0.01f, 2f);
    }

    public void StopSpawning()
    {
        isSpawningActive = false;
        CancelInvoke("DoSpawn");
    }

    public void DoSpawn()
    {
        StartCoroutine(SpawnObstacles());
    }

    private IEnumerator SpawnObstacles()
    {
        var projected = TASingleton<Navigator>.Instance.GetNextPoints(12);
        if (projected != null)
        {
            foreach (var point in projected)
            {
                // Checked between points, since StopSpawning cancels only future DoSpawn calls,
                // not a coroutine already running.
                if (!isSpawningActive)
                {
                    // stop spawing if command is given - especially important for reseting the game
                    break;
                }
                TrySpawnObstacleOnly(point);
                // One attempt per frame spreads the pool and physics work over up to 12 frames.
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public GameObject TrySpawnObstacleOnly(Vector3 location)
    {
        return TrySpawnObstacleOnly(location, string.Empty, null);
    }

    bool introducedNewEnemies = false;
    public GameObject TrySpawnObstacleOnly(Vector3 location, string prefab, Moveable prototype)
    {
        // Prefab order: an explicit name, then the limo prefab while that power-up is active,
        // then, only before the first accepted point since reset, the prefab whose
        // Enemy.initialLevel equals the current level, else a random spawnable prefab.
        if (string.IsNullOrEmpty(prefab))
        {
            if (TASingleton<PUManager>.Instance.powerupLimoMania.IsPowerupActive())
            {
                prefab = TASingleton<PUManager>.Instance.powerupLimoMania.limoPrefabName;
            }
            else if (introducedNewEnemies)
            {
                prefab = Utility.RandomItem(spawnablePrefabs).name;
            }
            else
            {
                int currentLevel = TASingleton<LevelManager>.Instance.GetCurrentCalculatedLevel();
                // Every spawnable prefab needs an Enemy component here, or GetComponent returns
                // null and the lookup throws.
                GameObject introducingEnemy = spawnablePrefabs.Find(g => g.GetComponent<Enemy>().initialLevel == currentLevel);
                if (introducingEnemy != null)
                {
                    prefab = introducingEnemy.name;
                }
                else
                {
                    prefab = Utility.RandomItem(spawnablePrefabs).name;
                }
            }
        }
        // check if point is valid and mark it as used
        if (prototype == null)
        {
            // Only without a prototype is the point validated and recorded; a supplied prototype
            // bypasses both.
            if (!IsValidSpawningPoint(location))
                return null;
            usedLocations.Add(location);
        }

        // Set once a point is accepted, even if the pool then returns nothing, so the
        // level-introduction pick happens at most once per reset.
        introducedNewEnemies = true;
        GameObject obstacle = GameServerProxy.getPoolManager().GetGameObject(prefab, location, 0f, null, 0, 0);

        if (obstacle != null)
        {
            Moveable model = obstacle.GetComponent<Moveable>();
            if (model != null)
            {
                model.ResetMovement(location, prototype); // set new look-at point - important if pooled objects are reused                
                model.PauseDriving();
                model.isObstacle = true;
                EnemySkin enemySkin = model.GetComponent<EnemySkin>();
                if (enemySkin != null)
                {
                    enemySkin.ChangeMaterialAccordingToCurrentLevel();
                }
            }

            GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
            obstacle.transform.rotation = Quaternion.LookRotation(car.transform.position - location);
            // After facing the car from the spawn point, the obstacle turns a further 30 degrees
            // about the vertical axis so it doesn't face the car head-on.
            obstacle.transform.Rotate(Vector3.up, 30f);

            ShooterEnemy weaponized = obstacle.GetComponent<ShooterEnemy>();
            if (weaponized != null)
            {
                // Obstacles carrying ShooterEnemy are given the car as target and told to start
                // shooting right away.
                weaponized.SetTarget(car.transform);

                weaponized.StartShooting(1f);
            }
        }
        return obstacle;
    }

    public Thrower CreateThrower(Vector3 location)
    {
        GameObject prefab = Utility.RandomItem(throwerPrefabs);
        GameObject thrower = GameServerProxy.getPoolManager().GetGameObject(prefab.name, location, 0f, null, 0, 0);
        if (thrower == null)
        {
            return null;
        }
        // The height offset is read from the prefab's Thrower, not the pooled instance, and lifts
        // the thrower above the given point.
        thrower.transform.position = location + (Vector3.up * prefab.GetComponent<Thrower>().heightOffset);
        Thrower thrower_model = thrower.GetComponent<Thrower>();
        thrower_model.throwMechanism = ThrowMechanism.PhysicsThrowMechanism;

        // Pooled throwers are reused, so each fetched one gets its mechanism set and is reset
        // before being returned.
        thrower_model.Reset();
        return thrower_model;
    }

    private Vector3 GetRunawayDirection(Vector3 spawnLocation)
    {
        var car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        Vector3 fromCarDir = spawnLocation - car.transform.position;
        var connections = TASingleton<TrafficManager>.Instance.RoadMap.GetConnections(spawnLocation);

        // Falls back to the direction away from the car when there are no connections or all lie
        // more than 135 degrees from it.
        Vector3 desiredDir = fromCarDir;

        if (connections != null)
        {
            float maxDelta = float.MaxValue;
            foreach (var connection in connections)
            {
                var toPoint = connection.TargetPoint;
                var connDir = toPoint - spawnLocation;
                var angle = Vector3.Angle(fromCarDir, connDir);
                if (angle > 135f)
                    continue; // we ignore roads behind the car

                // Example: away-from-car direction (0,0,1) and roads at 10, 80 and 170 degrees:
                // 170 is skipped, deltas are 80 and 10, so the 80-degree road wins.
                var delta = Mathf.Abs(angle - 90f);
                if (delta < maxDelta)
                {
                    maxDelta = delta; // we search for the road closest to orthogonal
                    desiredDir = connDir;
                }
            }
        }

        return desiredDir.normalized;
    }

    private bool IsValidSpawningPoint(Vector3 point)
    {
        // check that candidate location is not used by any other obstacle, and not in player's field of view
        // also buffer zone is available above and below screen
        // also no enemies in 150 distance radius
        bool bIsValid = false;
        // A negative buffer widens the rejected area: the point's viewport x or y must fall below
        // -0.05 or above 1.05, so a point at viewport x 1.02 with y on screen is still rejected.
        float bufferZone = -0.05f;
        // The hash set compares by exact Vector3 equality, so nearby but not identical points
        // still count as unused.
        if (!(usedLocations.Contains(point)))
        {
            var v = Camera.main.WorldToViewportPoint(point);

            if (v.x < bufferZone || v.x > (1f - bufferZone) || v.y < bufferZone || v.y > (1f - bufferZone))
            {
                // Any collider on the Enemies layer within 150 units rejects the point.
                if (!Physics.CheckSphere(point, 150, enemiesLayerMask))
                {
                    bIsValid = true;
                }
            }
        }
        return bIsValid;
    }

    public void On_GameReady()
    {
        isSpawningActive = false;
    }

    public void On_GameStop()
    {
        StopSpawning();
    }

    void OnEnable()
    {
        GameWorldController.On_GameReady += On_GameReady;
        GameManager.On_GameStop += On_GameStop;
    }

    void OnDisable()
    {
        GameWorldController.On_GameReady -= On_GameReady;
        GameManager.On_GameStop -= On_GameStop;
    }

    void OnDestroy()
    {
        GameWorldController.On_GameReady -= On_GameReady;
        GameManager.On_GameStop -= On_GameStop;
    }
}
