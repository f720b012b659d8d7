/// <summary>
/// Seven bonus wheel item kinds, explicitly numbered 0 to 6, so reordering members keeps each
/// number.
/// </summary>
public enum BonusWheelItemType
{
	TimeBomb1 = 0,
	Landmine1 = 1,
	TNTCrate1 = 2,
	RoadBlast = 3,
	AirStrike = 4,
	Coins = 5,
	Gems = 6	
}
