/// <summary>
/// Item kinds and currencies both start at 1, so a default value of 0 matches no member.
/// </summary>
public enum InventoryItemType
{
    Weapon = 1,
    Powerup = 2,
    Upgrade = 3,
    CarAddon = 4
}

public enum InventoryItemCurrency
{
    Coins = 1,
    Gems = 2
}
