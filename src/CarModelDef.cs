/*
 * Plain data for one car model. The constructor replaces acceleration, slow-on-hit, speed and
 * health with DebugManager overrides whenever an override is zero or more. A negative override
 * keeps the value passed in.
 */
using UnityEngine;

public class CarModelDef
{
	public string name;
	public string displayName;
	public int unlockPrice;
    public InventoryItemCurrency unlockCurrency;
    public bool locked;
	public float health;
	public float speedAddon;
	public float acceleration;
	public float prcntSlowOnHit;
	public int healthRating;
	public int speedRating;
	
	public CarModelDef(string name, string displayName, int unlockPrice, InventoryItemCurrency unlockCurrency,
			float health, float speedAddon, float prcntSlowOnHit, float acceleration, int healthRating, int speedRating)
	{
		this.acceleration = TASingleton<DebugManager>.Instance.carAcceleration >= 0 ?
			TASingleton<DebugManager>.Instance.carAcceleration : acceleration;
		this.prcntSlowOnHit = TASingleton<DebugManager>.Instance.carSlowOnHit >= 0 ?
			TASingleton<DebugManager>.Instance.carSlowOnHit: prcntSlowOnHit;
		this.speedAddon = TASingleton<DebugManager>.Instance.carSpeed >= 0 ?
			TASingleton<DebugManager>.Instance.carSpeed : speedAddon;
		this.health = TASingleton<DebugManager>.Instance.carHealth >= 0 ?
			TASingleton<DebugManager>.Instance.carHealth : health;
		
		this.name = name;
		this.displayName = displayName;
		this.unlockPrice = unlockPrice;
        this.unlockCurrency = unlockCurrency;
		// Any positive price marks the model as locked. A price of 0 or less leaves it unlocked
		// from the start.
		this.locked = unlockPrice > 0;
		this.healthRating = healthRating;
		this.speedRating = speedRating;
	}
}
