/// <summary>
/// A bomb whose power uses the fire-power upgrade multiplier instead of the special-weapon
/// multiplier; its other overrides do nothing.
/// </summary>
public class Shot : Bomb
{
	protected override void InitBomb()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	protected override void Exploded()
	{
	}

	public override float GetWeaponPowerMultiplier()
	{
		return TASingleton<UpgradeManager>.Instance.GetFirePowerMultiplier();
	}
}
