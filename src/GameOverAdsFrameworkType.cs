/// <summary>
/// Selects which of two ad frameworks serves game-over ads, with values 0 and 1.
/// </summary>
public enum  GameOverAdsFrameworkType
{
	AdBuddiz = 0,
	StartApp
}
