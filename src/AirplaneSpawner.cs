/*
 * Spawns pooled airplanes at a point a set distance and height from the player's car and arms each
 * one against the car. StartSpawning repeats DoSpawn on a timer, StopSpawning cancels it, and the
 * game-stop event calls StopSpawning. DoSpawn picks a random prefab, offsets it along
 * fromDirection with a small random yaw, takes an instance from the pool manager and starts the
 * airplane's arming coroutine with the level's bomb count.
 */
using UnityEngine;

public class AirplaneSpawner : TASingleton<AirplaneSpawner>
{
    public GameObject[] airplanePrefabs;
    public float defaultAirplaneSpeed;
    public float spawnInterval;
    public float startHeight;
    public float startDistance;

    private bool isSpawningActive = false;

    public Vector3 fromDirection;

    /// <summary>
    /// Static, so it outlives instances: the first spawner to wake keeps itself and any later one
    /// destroys its own GameObject.
    /// </summary>
    private static bool created = false;

    void Awake()
    {
        if (!created)
        {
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
    }

    public void StartSpawning(float initialDelay)
    {
        isSpawningActive = true;
        InvokeRepeating("DoSpawn", initialDelay, spawnInterval);
    }

    public void StopSpawning()
    {
        isSpawningActive = false;
        CancelInvoke("DoSpawn");
    }

    public Airplane DoSpawn(float delay, Vector3 fromDirection)
    {
        GameObject prefab = Utility.RandomItem(airplanePrefabs);
        // Random yaw of up to 5 degrees either way around the vertical axis, so successive planes
        // don't arrive on exactly the same line.
        Quaternion fromQuant = Quaternion.AngleAxis(Random.Range(-5f, 5f), Vector3.up);
        GameObject playerCar = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        // Example: car at the origin, fromDirection (0,0,2), startDistance 1000, startHeight 200
        // and zero yaw gives (0,200,1000); the direction is normalized first, so its length never
        // scales the distance.
        Vector3 spawnLocation = playerCar.transform.position + (fromQuant * (fromDirection.normalized) * startDistance) + (Vector3.up * startHeight);

        // Null from the pool ends the spawn with a null result and no arming.
        GameObject airplane = GameServerProxy.getPoolManager().GetGameObject(prefab.name, spawnLocation, 0f, null, 0, 0);
        if (airplane == null)
        {
            return null;
        }

        airplane.transform.position = spawnLocation;

        Airplane model = airplane.GetComponent<Airplane>();
        model.speed = defaultAirplaneSpeed;

        // The arming coroutine is started on this spawner, so it is tied to the spawner's lifetime
        // rather than the airplane's.
        StartCoroutine(model.SetArmed(playerCar, 250f, 500f, TASingleton<LevelManager>.Instance.GetAirplaneBombCount(), delay));

        return model;
    }

    public Airplane DoSpawn()
    {
        return DoSpawn(0f, fromDirection);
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
        // Unsubscribing in both OnDisable and OnDestroy is harmless, since removing a handler that
        // isn't attached leaves a C# event unchanged.
        GameWorldController.On_GameReady -= On_GameReady;
        GameManager.On_GameStop -= On_GameStop;
    }

    void OnDestroy()
    {
        GameWorldController.On_GameReady -= On_GameReady;
        GameManager.On_GameStop -= On_GameStop;
    }
}
