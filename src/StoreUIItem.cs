/*
 * Drives one store entry. On Start it looks up its item in StoreManager by type, and for coin
 * packs by indexInStore, then fills the name, price and amount labels. Coin packs are the only
 * paid type. While a special offer is active, they show a tinted offer amount with the base amount
 * struck through beside it. The social items show a consumed image instead of the buy button once
 * their settings flag is set. HandleSelection sets that flag, saves, credits coins and opens an
 * external page. Labels refresh whenever the application regains focus.
 */
using UnityEngine;

public class StoreUIItem : MonoBehaviour {

	public StoreItemType itemType;
	public int indexInStore = 0;
	
	/// <summary>
	/// Set once in Start and used by UpdateUI and HandleSelection, so both depend on Start having
	/// run.
	/// </summary>
	private CoinPackStoreItem item;

	void Start () 
	{
		switch(itemType)
		{
			case StoreItemType.COIN_PACK:
				item = TASingleton<StoreManager>.Instance.coinPacks[indexInStore];
				break;
			case StoreItemType.FACEBOOK_LIKE:
				item = TASingleton<StoreManager>.Instance.facebookLikeItem;
				break;
			case StoreItemType.TWITTER_FOLLOW:
				item = TASingleton<StoreManager>.Instance.twitterFollowItem;
				break;
			case StoreItemType.YOUTUBE_SUBSCRIBE:
				item = TASingleton<StoreManager>.Instance.youtubeSubscribeItem;
				break;
			case StoreItemType.RESTORE_PURCHASES:
				item = TASingleton<StoreManager>.Instance.restorePurchasesItem;
				break;
		}
		UpdateUI ();
	}

	/// <summary>
	/// Everything except coin packs counts as free, including restore purchases, so those skip the
	/// price labels.
	/// </summary>
	public bool IsFree()
	{
		return itemType != StoreItemType.COIN_PACK;
	}

	public CoinPackStoreItem GetItem()
	{
		return item;
	}

	public void UpdateUI()
	{
		UILabel itemName = gameObject.FindChild("item_name").GetComponent<UILabel>();
		UILabel itemValue = gameObject.FindChild("item_value").GetComponent<UILabel>();
		GameObject SpecialOfferPanel = gameObject.FindChild("SpecialOffer");

		C4Localization.LocalizeLabel(itemName, item.displayName);

		if(!IsFree())
		{
			// Two decimals, e.g. a price of 1.5 becomes "$1.50".
			string price = "$" + item.price.ToString("f2");

			C4Localization.LocalizeLabel(gameObject.FindChild("BuyItemButton").FindChild("BuyLabel").GetComponent<UILabel>(), "store_buy_for", price);
			
			// coinAmount above zero selects the coins label; otherwise the pack is shown as gems.
			// The displayed number is StoreManager's calculated offer amount, not the raw item
			// amount.
			if(item.coinAmount > 0)
				C4Localization.LocalizeLabel(itemValue, "storescene_x_coins", Utility.FormatLargeNumber(TASingleton<StoreManager>.Instance.GetCalculatedOfferAmount(item)).ToString());
			else
				C4Localization.LocalizeLabel(itemValue, "storescene_x_gems", Utility.FormatLargeNumber(TASingleton<StoreManager>.Instance.GetCalculatedOfferAmount(item)).ToString());
		
			if(SpecialOfferPanel != null)
			{
				NGUITools.SetActive(SpecialOfferPanel, TASingleton<StoreManager>.Instance.IsSpecialOfferActive());
				if (TASingleton<StoreManager>.Instance.IsSpecialOfferActive()) {
					// The [FF4040] prefix is NGUI colour markup that tints the offer amount. Both
					// labels move to fixed positions to make room for the old value.
					itemValue.text = "[FF4040]" + itemValue.text;
					itemValue.transform.localPosition = new Vector3(-108, -38, 0);
					itemName.transform.localPosition = new Vector3(-108, 26, 0);

					UILabel oldValue = SpecialOfferPanel.FindChild("item_oldvalue").GetComponent<UILabel>();
					GameObject lineGo = SpecialOfferPanel.FindChild("item_line");

					if(oldValue != null && lineGo != null) {
						// The old value uses the raw item amounts, so it shows the base figure
						// next to the calculated offer figure.
						if(item.coinAmount > 0)
							C4Localization.LocalizeLabel(oldValue, "storescene_x_coins", Utility.FormatLargeNumber(item.coinAmount).ToString());
						else
							C4Localization.LocalizeLabel(oldValue, "storescene_x_gems", Utility.FormatLargeNumber(item.gemAmount).ToString());

						// The strike line spans the printed width times the label's x scale plus 6
						// and starts 3 units left, so it overhangs each end by 3. For example,
						// width 40 at scale 1 gives 46. It sits 5 units nearer on z and 1 unit
						// lower.
						Vector2 printedSize = oldValue.font.CalculatePrintedSize(oldValue.text, true, UIFont.SymbolStyle.None);
						lineGo.transform.localPosition = oldValue.transform.localPosition + Vector3.forward*-5 + Vector3.left*3 + Vector3.down;
						lineGo.transform.localScale = new Vector3(printedSize.x*oldValue.transform.localScale.x + 6, lineGo.transform.localScale.y, 0);
					}
				}
			}
		}

		// For each social item, the consumed flag chooses between the buy button and the consumed
		// image.
		if(itemType == StoreItemType.FACEBOOK_LIKE)
		{
			bool consumed = TASingleton<GameSettings>.Instance.LikedFacebookPage;
			gameObject.FindChild("BuyItemButton").SetActive(!consumed);
			
			gameObject.FindChild("consumed_image").SetActive(consumed);
		}

		if(itemType == StoreItemType.TWITTER_FOLLOW)
		{
			bool consumed = TASingleton<GameSettings>.Instance.FollowedTwitter;
			gameObject.FindChild("BuyItemButton").SetActive(!consumed);
			
			gameObject.FindChild("consumed_image").SetActive(consumed);
		}

		if(itemType == StoreItemType.YOUTUBE_SUBSCRIBE)
		{
			bool consumed = TASingleton<GameSettings>.Instance.SubscribedYoutube;
			gameObject.FindChild("BuyItemButton").SetActive(!consumed);
			
			gameObject.FindChild("consumed_image").SetActive(consumed);
		}
	}
	
	/// <summary>
	/// Coin packs go to StoreManager by itemId. A social item rewards only while its flag is unset.
	/// The flag is set and saved before coins are credited, so a second selection does nothing.
	/// </summary>
	public void HandleSelection()
	{
		switch(itemType)
		{
			case StoreItemType.COIN_PACK:
				TASingleton<StoreManager>.Instance.BuyItem(item.itemId);
			break;
			case StoreItemType.FACEBOOK_LIKE:
				if(!TASingleton<GameSettings>.Instance.LikedFacebookPage) {
					TASingleton<GameSettings>.Instance.LikedFacebookPage = true;
					TASingleton<GameSettings>.Instance.Save();
					TASingleton<BalanceManager>.Instance.IncCoins(item.coinAmount);
					TASingleton<PlayerController>.Instance.SaveMyProfile();

                    Analytics.FacebookLiked();

					Application.OpenURL("http://links.example/facebook");
				}
			break;
			case StoreItemType.TWITTER_FOLLOW:
				if(!TASingleton<GameSettings>.Instance.FollowedTwitter) {
					TASingleton<GameSettings>.Instance.FollowedTwitter = true;
					TASingleton<GameSettings>.Instance.Save();
					TASingleton<BalanceManager>.Instance.IncCoins(item.coinAmount);
					TASingleton<PlayerController>.Instance.SaveMyProfile();

                    Analytics.TweeterFollowed();

					Application.OpenURL("http://links.example/twitter");
				}
			break;
			case StoreItemType.YOUTUBE_SUBSCRIBE:
				if(!TASingleton<GameSettings>.Instance.SubscribedYoutube) {
					TASingleton<GameSettings>.Instance.SubscribedYoutube = true;
					TASingleton<GameSettings>.Instance.Save();
					TASingleton<BalanceManager>.Instance.IncCoins(item.coinAmount);
					TASingleton<PlayerController>.Instance.SaveMyProfile();

                    Analytics.YoutubeSubscribed();

					Application.OpenURL("http://links.example/youtube");
				}
			break;
		}
		
	}

	/// <summary>
	/// Re-reads the flags after the player returns from an external page.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		if (focusStatus) {
			UpdateUI();
		}
	}
	
	/// <summary>
	/// Credits the item's coins, saves the profile and refreshes the labels.
	/// </summary>
	private void OnInvitedFriends()
	{
		TASingleton<BalanceManager>.Instance.IncCoins(item.coinAmount);
		TASingleton<PlayerController>.Instance.SaveMyProfile();
	
		UpdateUI();
	}
		
	void OnEnable()
	{
	}

	void OnDisable()
	{
	}
}
