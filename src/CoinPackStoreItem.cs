/// <summary>
/// Inspector-configured store pack; lastPurchaseOfferValue keeps the sale multiplier captured at
/// purchase time.
/// </summary>
[System.Serializable]
public class CoinPackStoreItem
{

	public string itemId;
	public int coinAmount;
	public int gemAmount;
	public float price;
	public string displayName;

	[UnityEngine.HideInInspector]
	public int lastPurchaseOfferValue;
}
