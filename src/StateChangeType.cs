/// <summary>
/// Which stat changed: health, coins, gems, fuel or score, with values 0 to 4.
/// </summary>
public enum StateChangeType
{
    HealthChange,
    CoinChange,
    GemChange,
    FuelChange,
    ScoreChange
}
