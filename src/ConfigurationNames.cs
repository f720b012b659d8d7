/*
 * Groups string constants naming collectables, attack and obstacle kinds, bird spawner limits, fly
 * patterns, tile content types and throw settings; each is a compile-time const, so its text is
 * copied into every place that uses it.
 */
using System;

public static class ConfigurationNames{
	  public const string TOTAL_AMOUNT = "TotalAmount";
	  public const string COIN_COLLECT = "CoinD.2";
	  public const string BLUE_DMND_COLLECT = "GemBlue.2";
	  public const string RED_DMND_COLLECT = "DiamondRed";
	  public const string SUPRISE_COLLECT = "Surprise";
      public const string FUEL_BARREL_COLLECT = "FuelBarrel";
	  public const string HEALTH_PACK_COLLECT = "HealthPack";
	  public const string G_SURPRISE_COLLECT = "GSurprise";
      public const string THROWABLE_MODE = "ThorwableMode";
	
      /* Attack / Obstacle */
      public const string RAD_ACTIVE_ATTACK = "ExplosiveBox";
      public const string POISON_ATTACK = "Poison";
      public const string EXPLOSIVE_BOMB_ATTACK = "ExpSphere";
      public const string EGG_ATTACK = "Egg";
      public const string OIL_OBSTACLE = "Oil";
      public const string WATER_OBSTACLE = "Water";
      public const string BIRD_TYPE1_OBSTACLE = "Bird01";
      public const string BIRD_TYPE2_OBSTACLE = "Bird02";
      public const string BIRD_SPAWNER = "BirdSpawner";
      /// <summary>
      /// Minimum and maximum spawn-frequency names for the bird spawner, paired with the max throw
      /// count and the min and max distance names below.
      /// </summary>
      public const string BIRD_SP_MIN_SPAWN_FREQ = "BirdSpawnerMinSPFreq";
      public const string BIRD_SP_MAX_SPAWN_FREQ = "BirdSpawnerMaxSPFreq";
      public const string BIRD_MAX_THROW = "BirdMaxThrow";
      public const string BIRD_MIN_DITANCE_4_THROW = "BirdMinDistance";
      public const string BIRD_MAX_DITANCE_4_THROW = "BirdMaxDistance";

      public const string RATIO = "Ratio";
      public const string PARENT = "Parent";
	
      public const string TIME_TO_SPRING = "SpringTime";

      /* Fly Patern related name */
      public const string FLY_PATERN_BASIC = "Basic";
      public const string FLY_PATERN_RANDOM = "Random";
      public const string FLY_PATERN_M_GUN = "MGun";
      public const string FLY_PATERN_RANDOM_CIRCLE = "RandomCircle";
      public const string FLY_PATERN_CAR = "Car";
      public const string FLY_NEAR_CONTAINABLE = "NearContainable";
      public const string FLY_PATERN_DROP = "Drop";

      /// <summary>
      /// The string values differ from the constant names here; for example, TYPE_HOUSE is Houses.
      /// </summary>
      public const string TYPE_BUILDINGS = "Buildings";
      public const string TYPE_HOUSE = "Houses";
      public const string TYPE_SMALL_DECORATION = "SmallDecor";

      public const string TYPE_COINS = "Coins";
      public const string TYPE_SIMP_GEMS = "SimpleGems";
      public const string TYPE_ADV_GEMS = "AdvanceGems";
      /// <summary>
      /// Holds the same text, HealthPack, as HEALTH_PACK_COLLECT, so both constants name one key.
      /// </summary>
      public const string TYPE_HEALTH_PACKS = "HealthPack";
      /// <summary>
      /// Per-collectable setting names: fly speed, expiration time, increment value and damage
      /// value.
      /// </summary>
      public const string COL_FLY_SPEED = "ColFlySpeed";
      public const string EXPIR_TIME = "ExpirationTime";
      public const string COL_INC_VALUE = "ColIncValue";
      public const string DAMAGE_VALUE = "DamageValue";
      /// <summary>
      /// Names for a throw's fly speed and its fly-to mode.
      /// </summary>
      public const string THORW_FLY_SPEED = "ThrowFlySpeed";
      public const string THORW_FLY_TO_MODE = "FlyToMode";
}
