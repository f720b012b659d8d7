/// <summary>
/// Store entries: a coin pack, three social follow actions, and restoring purchases.
/// </summary>
public enum StoreItemType 
{
	COIN_PACK,
	FACEBOOK_LIKE,
	TWITTER_FOLLOW,
	YOUTUBE_SUBSCRIBE,
	RESTORE_PURCHASES
}
