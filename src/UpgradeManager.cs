/*
 * Converts purchased upgrade levels into gameplay values. A level is the rounded usage of the
 * inventory item named by one of the UPG constants, or 0 if that item is missing. The getters
 * scale it linearly or logarithmically, and UpdatePrice sets the next price from a per-level
 * table.
 */
using UnityEngine;

[System.Serializable]
public class UpgradePrice
{
    public int price;
    public InventoryItemCurrency currency;
}

public class UpgradeManager : TASingleton<UpgradeManager>
{
    public const string UPGInitialHealth = "UPGInitialHealth";
    public const string UPGFireRate = "UPGFireRate";
    public const string UPGPowerupDuration = "UPGPowerupDuration";
    public const string UPGWeaponPower = "UPGWeaponPower";
    public const string UPGHealthPack = "UPGHealthPack";
    public const string UPGSurpriseSpwan = "UPGSurpriseSpwan";
 
    public int maxUpgradeValue;
    /// <summary>
    /// Indexed by current level, so entry 0 is the price of the first upgrade.
    /// </summary>
    public UpgradePrice[] pricePerCurrentUpgradeLevel;

    bool created = false;

    void Awake()
    {
        if (!created)
        {
            // this is the first instance
            created = true;
        }
        else
        {
            Destroy(this.gameObject); // this is a secondary instance - get rid of it!
        }
    }

    public void Init4GameScene()
    {
    }

    public void RunAfterRestartGameScene() //gets called only after pressing restart on the game screen - not after the game load
    {
        Reset();
    }

    private void Reset()
    {
    }


    /// <summary>
    /// The usage value is rounded to the nearest integer; for example, 2.6 gives 3.
    /// </summary>
    public int GetUpgradeLevel(string upgKey)
    {
        InventoryItem upgItem = TASingleton<InventoryManager>.Instance.FindItemByName(upgKey);

        return upgItem != null ? Mathf.RoundToInt(upgItem.GetUsage()) : 0;
    }

    /// <summary>
    /// A level at or beyond the end of the table leaves the existing price and currency unchanged.
    /// </summary>
    public void UpdatePrice(InventoryItem upgradeItem)
    {
        int currentValue =  Mathf.RoundToInt(upgradeItem.GetUsage());

        if (currentValue < pricePerCurrentUpgradeLevel.Length)
        {
            upgradeItem.SetPrice(pricePerCurrentUpgradeLevel[currentValue].price);
            upgradeItem.SetCurrency(pricePerCurrentUpgradeLevel[currentValue].currency);
        }
    }

    public int GetInitialHealthAddOn() //initial health
    {
        // 20 per level; level 3 gives 60.
        return 20 * GetUpgradeLevel(UPGInitialHealth);
    }

    public int GetPowerupDurationAddOn()
    {
        return GetUpgradeLevel(UPGPowerupDuration);
    }

    public float GetSpecialWeaponPowerMultiplier() //power - forest fire range, flame thrower damage and duration
    {
        int level = GetUpgradeLevel(UPGWeaponPower);

        if (level == 0)
        {
            return 1.0f;
        }

        // Logarithm base 1.5 with a floor of 1.2. Level 1 gives log 0, raised to 1.2. Level 4
        // gives about 3.42.
        return Mathf.Max(Mathf.Log(level, 1.5f), 1.2f);
    }

    public float GetFirePowerMultiplier() //dynamite exp and flame thrower damage
    {
        int level = GetUpgradeLevel(UPGFireRate);

        if (level == 0)
        {
            return 1.0f;
        }

        // Logarithm base 2.5 with a floor of 1.02. Level 1 gives 1.02, and level 5 gives about
        // 1.76.
        return Mathf.Max(Mathf.Log(level, 2.5f), 1.02f);
    }

	public float GetRoadBlastMaxDistance() //road and coins should be displayed - explosion can see them
    {
        int level = GetUpgradeLevel(UPGWeaponPower);

        // Level 2 gives 500.
        return 300 + level * 100;

    }

    public int GetWeaponsDamageLevel()
    {
        int level = GetUpgradeLevel(UPGWeaponPower);

        return level + 1;
    }
	
    public float GetFireRate() //not yet used
    {
        // Level 5 gives 0.15 - 0.065 = 0.085.
        return 0.15f-0.013f*GetUpgradeLevel(UPGFireRate);
    }

    /// <summary>
    /// Uses integer division, so the price is rounded down first. For example, 100 / 3 = 33, and 33
    /// × 2 = 66. currentDamageLevel must not be zero.
    /// </summary>
    public int GetWeaponTargetPriceV1(int currentPrice, int currentDamageLevel, int targetDamageLevel)
    {
        int basePrice = currentPrice / currentDamageLevel;

        int targetPrice = basePrice * targetDamageLevel;

        return targetPrice;
    }
	
	public int GetHealthBoxValueAddOn() //not yet in use
	{
		return 5 * GetUpgradeLevel(UPGHealthPack);
	}

    public int GetStopAttackHealthAwardValue()
	{
		return 10 + GetHealthBoxValueAddOn();
	}
	
	public float GetSurprisePercentageAddOn()
	{
		// 0.005 per level; level 4 gives 0.02.
		return 0.005f * GetUpgradeLevel(UPGSurpriseSpwan);
	}

}
