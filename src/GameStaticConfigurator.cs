/*
 * Builds an in-memory table of tuning values for named game object types when the first instance
 * wakes, and serves it through GetContainableConf. Each type name maps to a Hashtable keyed by
 * rank, whose entry is a ContainableStaticConfigurator wrapping that type's key/value settings.
 * Only rank 1 is ever generated. The class also supplies fixed-chance random checks and cached
 * lookups of scene objects by name. Duplicate instances destroy themselves before building
 * anything.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameStaticConfigurator : TASingleton < GameStaticConfigurator > {

  /// <summary>
  /// Maps a type name to a rank table. Hashtable.Add throws on a duplicate key, so each name may be
  /// added only once, and LoadConfiguration must not run twice.
  /// </summary>
  protected Hashtable configuration;
  protected System.Random random;
  private GameObject car;
  private GameObject helicopter;
  private GameObject carAngler;
  private GameObject mainCarContainer;

  #region Awake/Start
  /// <summary>
  /// Static, so the table is built only by the first instance, and any later instance is destroyed
  /// without reloading.
  /// </summary>
  protected static bool created = false;
  void Awake() {
    if (!created) {
      created = true;
      configuration = new Hashtable();
      random = new System.Random();
      // The table and random generator are created first, because the loaders below add to
      // configuration straight away.
      LoadConfiguration();
    }
    else {
      Destroy(this.gameObject);
    }
  }

  // Use this for initialization
  void Start() {
  }
  // Update is called once per frame
  void Update() {
  }
  #endregion

  #region Configuration Methods

  protected void LoadConfiguration() {
    // Load order does not matter for correctness. Containers refer to their contents only by
    // string key, e.g. "CoinD.2", not to the loaded configuration objects.
    LoadContainableConfiguration();
    LoadCollectableConfiguration();
    LoadThrowableConfiguration();
    LoadObstacleConfiguration();
    LoadAttackersConfiguration();
  }
  /*
   * Init configuration for different kind supported containable by Buildings
   * current version include Coins,Gems,Surprise Cards,Health Packages
   */
  protected void LoadContainableConfiguration() {
    Hashtable buildConfig = new Hashtable();
    buildConfig = GenerateContainGOConfiguration(1, "Buildings");
    // All three building keys share one rank table instance, so anything that modifies one of them
    // affects the other two.
    configuration.Add("BCityBlStl2", buildConfig);
    configuration.Add("BCityBlStl2-1", buildConfig);
    configuration.Add("BCityBlStl2-2", buildConfig);

    Hashtable birdConfig = new Hashtable();
    birdConfig = GenerateContainGOConfiguration(1, "BirdSpawner");
    configuration.Add("BirdSpawner", birdConfig);
  }

  /*
   * Init configuration for different kind of collectables
   * current version include coins, simple gem, advance gem
   */
  protected void LoadCollectableConfiguration() {
    Hashtable coinConfig = new Hashtable();
    coinConfig = GenerateCollGOConfiguration(1, "Coins");
    configuration.Add("CoinD.2", coinConfig);

    Hashtable gemConfig = new Hashtable();
    gemConfig = GenerateCollGOConfiguration(1, "SimpleGems");
    configuration.Add("GemBlue.2", gemConfig);
  }
  /*
   * Init configuration for different kind of attackers
   * current version include blue / red bird
   */
  protected void LoadAttackersConfiguration() {
    Hashtable birdConfig = new Hashtable();
    birdConfig = GenerateAttackerGOConfiguration(1, "Bird01");
    configuration.Add("Bird01", birdConfig);

    // Each call returns a new table, so Bird01 and Bird02 stay distinct even though they are
    // stored through the same variable.
    birdConfig = GenerateAttackerGOConfiguration(1, "Bird02");
    configuration.Add("Bird02", birdConfig);
  }
  /*
   * Init configuration for different kind of throwable 
   * current version supports: heal pack, surprise card, exploding sphere, bird egg
   */
  protected void LoadThrowableConfiguration() {
    Hashtable hpackConfig = new Hashtable();
    hpackConfig = GenerateThrowableGOConfiguration(1, "HealthPack");
    configuration.Add("HealthPack", hpackConfig);

    Hashtable surConfig = new Hashtable();
    surConfig = GenerateThrowableGOConfiguration(1, "GSurprise");
    configuration.Add("GSurprise", surConfig);

    Hashtable explConfig = new Hashtable();
    explConfig = GenerateThrowableGOConfiguration(1, "ExpSphere");
    configuration.Add("ExpSphere", explConfig);

    Hashtable eggConfig = new Hashtable();
    eggConfig = GenerateThrowableGOConfiguration(1, "Egg");
    configuration.Add("Egg", eggConfig);
  }
  /*
   * Init configuration for different kind of obstacles
   * current version supports: Box / Poison / Oil / Water
   */
  protected void LoadObstacleConfiguration() {
    Hashtable ebConfig = new Hashtable();
    ebConfig = GenerateObstacleGOConfiguration(1, "Poison");
    configuration.Add("Poison", ebConfig);

    Hashtable ehbConfig = new Hashtable();
    ehbConfig = GenerateObstacleGOConfiguration(1, "ExplosiveBox");
    configuration.Add("ExplosiveBox", ehbConfig);

    Hashtable oilConfig = new Hashtable();
    oilConfig = GenerateObstacleGOConfiguration(1, "Oil");
    configuration.Add("Oil", oilConfig);

    Hashtable waterConfig = new Hashtable();
    waterConfig = GenerateObstacleGOConfiguration(1, "Water");
    configuration.Add("Water", waterConfig);
  }


  /*
   * Create configuration item for Attackers
   */
  protected Hashtable GenerateAttackerGOConfiguration(int rank, string Type) {
    Hashtable configurationsList = new Hashtable();
    Hashtable gameobject = new Hashtable();
    // Any rank other than 1 returns an empty table, so GetContainableConf returns null for that
    // rank. An unmatched Type at rank 1 still yields a configurator wrapping an empty settings
    // table.
    if (rank == 1) {
      switch (Type) {
        case "Bird01": gameobject.Add("BirdMaxThrow", 1); gameobject.Add("BirdMinDistance", 150f); gameobject.Add("BirdMaxDistance", 400f); break;
        case "Bird02": gameobject.Add("BirdMaxThrow", 1); gameobject.Add("BirdMinDistance", 50f); gameobject.Add("BirdMaxDistance", 400f); break;
      }
      ContainableStaticConfigurator obj = new ContainableStaticConfigurator(gameobject);
      configurationsList.Add(rank, obj);
    }
    return configurationsList;
  }
  /*
   * Create configuration item for Obstacles
   */
  protected Hashtable GenerateObstacleGOConfiguration(int rank, string Type) {
    Hashtable configurationsList = new Hashtable();
    Hashtable gameobject = new Hashtable();
    if (rank == 1) {
      switch (Type) {
        case "ExplosiveBox": gameobject.Add("DamageValue", 8); gameobject.Add("ExpirationTime", 2.0f); break;
        case "Poison": gameobject.Add("DamageValue", 5); gameobject.Add("ExpirationTime", 3.0f); break;
        case "Oil": gameobject.Add("DamageValue", 12); gameobject.Add("ExpirationTime", 0f); break;
        case "Water": gameobject.Add("DamageValue", 5); gameobject.Add("ExpirationTime", 0f); break;
      }
      ContainableStaticConfigurator obj = new ContainableStaticConfigurator(gameobject);
      configurationsList.Add(rank, obj);
    }
    return configurationsList;
  }

  /*
   * Create configuration item for Throwables
   */
  protected Hashtable GenerateThrowableGOConfiguration(int rank, string Type) {
    Hashtable configurationsList = new Hashtable();
    Hashtable gameobject = new Hashtable();
    if (rank == 1) {
      switch (Type) {
        // Consumers look these keys up by exact string, so the spellings here, including
        // ThorwableMode, must match theirs.
        case "ExpSphere": gameobject.Add("ThorwableMode", ThrowableType.ATTACKER); gameobject.Add("ThrowFlySpeed", 3.0f); gameobject.Add("FlyToMode", ThrowMode.CAR); gameobject.Add("ExpirationTime", 2.0f); break;
        // Lifetime is 1.0f * 20 * 60 = 1200f, compared with 1 to 3 for the other throwables.
        case "Egg": gameobject.Add("ThorwableMode", ThrowableType.ATTACKER); gameobject.Add("ThrowFlySpeed", 5.0f); gameobject.Add("FlyToMode", ThrowMode.CAR); gameobject.Add("ExpirationTime", 1.0f * 20 * 60); break;
        case "HealthPack": gameobject.Add("ThorwableMode", ThrowableType.COLLECTABLE); gameobject.Add("ThrowFlySpeed", 4.0f); gameobject.Add("ExpirationTime", 3.0f); gameobject.Add("ColIncValue", 5); gameobject.Add("FlyToMode", ThrowMode.ONE_DIRECTION); break;
        case "GSurprise": gameobject.Add("ThorwableMode", ThrowableType.COLLECTABLE); gameobject.Add("ThrowFlySpeed", 2.5f); gameobject.Add("ExpirationTime", 3.0f); gameobject.Add("ColIncValue", 25); gameobject.Add("FlyToMode", ThrowMode.ONE_DIRECTION); break;
      }
      ContainableStaticConfigurator obj = new ContainableStaticConfigurator(gameobject);
      configurationsList.Add(rank, obj);
    }
    return configurationsList;
  }

  /*
   * Create configuration item for Collectables
   */
  protected Hashtable GenerateCollGOConfiguration(int rank, string Type) {
    Hashtable configurationsList = new Hashtable();
    Hashtable gameobject = new Hashtable();
    if (rank == 1) {
      switch (Type) {
        case "Coins": gameobject.Add("ColFlySpeed", 4f); gameobject.Add("ExpirationTime", 5.0f); gameobject.Add("FlyToMode", ThrowMode.ONE_DIRECTION); break;
        // The fly speed works out to 4.0f + 0.75f = 4.75f.
        case "SimpleGems": gameobject.Add("ColFlySpeed", (4.0f + 0.75f)); gameobject.Add("ExpirationTime", 5.0f); gameobject.Add("FlyToMode", ThrowMode.ONE_DIRECTION); break;
        case "AdvanceGems": gameobject.Add("ColFlySpeed", 5.5f); gameobject.Add("ExpirationTime", 5.0f); break;
      }
      ContainableStaticConfigurator obj = new ContainableStaticConfigurator(gameobject);
      configurationsList.Add(rank, obj);
    }
    return configurationsList;
  }

  /*
   * Create configuration item for Containables
   */
  protected Hashtable GenerateContainGOConfiguration(int rank, string Type) {
    Hashtable configurationsList = new Hashtable();
    Hashtable gameobject = new Hashtable();

    Hashtable totalAMount = new Hashtable();
    Hashtable totitems = new Hashtable();

    if (rank == 1) {
      switch (Type) {
        case "Buildings":
          // Item counts are keyed by the same names used as configuration keys for collectables
          // and throwables, e.g. 7 of "CoinD.2" and 1 of "HealthPack".
          totitems.Add("CoinD.2", 7);
          totitems.Add("GemBlue.2", 3);
          totitems.Add("GSurprise", 1);
          totitems.Add("HealthPack", 1);
          gameobject.Add("TotalAmount", totitems);
          gameobject.Add("SpringTime", 1.0f);
          gameobject.Add("Parent", "COINS");

          // Weights are keyed by the same item names as TotalAmount and stored as floats, while
          // the counts above are ints.
          Hashtable ratioItems = new Hashtable();
          ratioItems.Add("CoinD.2", 60f);
          ratioItems.Add("GemBlue.2", 20f);
          ratioItems.Add("GSurprise", 1.0f);
          ratioItems.Add("HealthPack", 14f);
          gameobject.Add("Ratio", ratioItems);
          break;
        case "Houses": gameobject.Add("SpringTime", 1.0f); break;
        case "SmallDecor": gameobject.Add("SpringTime", 1.0f); break;
        case "BirdSpawner":
          gameobject.Add("BirdSpawnerMinSPFreq", 10.0f); gameobject.Add("BirdSpawnerMaxSPFreq", 20.0f);
          break;
      }
      ContainableStaticConfigurator obj = new ContainableStaticConfigurator(gameobject);
      configurationsList.Add(rank, obj);
    }
    return configurationsList;
  }

  /// <summary>
  /// A type name that was never added makes the Hashtable indexer return null, so the method
  /// returns null. A known type with no entry for the requested rank also returns null, because the
  /// cast lets null through. Rank keys are boxed ints and match by value.
  /// </summary>
  public IStaticConfiguration GetContainableConf(string type, int rank) {
    Hashtable ratio = (Hashtable)configuration[type];
    if (ratio != null) {
      return (ContainableStaticConfigurator)ratio[rank];
    }
    else {
      return null;
    }
  }

  public bool CheckHatchable() {
    // RandomNumber(0, 100) yields 0 to 99, so rnd < 50 covers 50 of the 100 values, a 50% chance.
    int rnd = RandomNumber(0, 100);
    if (rnd < 50) {
      return true;
    }
    return false;
  }

  public bool CheckThrows() {
    // Values 0 to 9 out of 0 to 99 pass, so this returns true about 10% of the time.
    int rnd = RandomNumber(0, 100);
    if (rnd < 10) {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Wraps System.Random.Next, whose upper bound is exclusive, e.g. (0, 100) never returns 100.
  /// </summary>
  private int RandomNumber(int min, int max) {
    return random.Next(min, max);
  }

  #endregion
  #region properties
  public GameObject GetCar() {
    // Searches the scene by name only while the cached reference is null or, by Unity's overloaded
    // equality, destroyed. If no object named "Car" exists, it returns null and searches again on
    // the next call.
    if (car == null) {
      car = GameObject.Find("Car");
    }
    return car;
  }

  public GameObject GetHelicopter() {
    // Looks up "Helicopter" with the same caching rule as GetCar.
    if (helicopter == null) {
      helicopter = GameObject.Find("Helicopter");
    }
    return helicopter;
  }

  public GameObject GetCarDriveAngle() {
    // Looks up "Car3dContainer" with the same caching rule as GetCar.
    if (carAngler == null) {
      carAngler = GameObject.Find("Car3dContainer");
    }
    return carAngler;
  }

  public GameObject GetCarContainer() {
    if (mainCarContainer == null) {
      // Contains the root of parallax and the car and all its above transformations.
      mainCarContainer = GameObject.Find("MainCameraContainer");
    }
    return mainCarContainer;
  }
  #endregion
}
