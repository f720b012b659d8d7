/*
 * Runs the in-game store as a persistent singleton on top of the Soomla store library. It
 * registers coin and gem packs built from the inspector-configured coinPacks, turns purchase,
 * cancel, error and restore events into static callbacks, and credits currency through
 * BalanceManager. It also starts at most one time-limited sale from a fixed table, which doubles
 * the currency paid out while the sale is live. SetStoreReady initializes the store controller and
 * activates any eligible sale. BuyItem snapshots the sale multiplier on the pack, so the later
 * purchase event credits the value that held when buying.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Soomla;

public class StoreManager : TASingleton<StoreManager> {

	/// <summary>
	/// Currency ids are shared by CreateStoreAssets, the balance calls and
	/// StoreAssets.GetCurrencies.
	/// </summary>
	private static readonly VirtualCurrency COIN_CURRENCY = new VirtualCurrency(
		name: "Coin",
		description: "Coin",
		itemId: "currency_coin"
	);

	private static readonly VirtualCurrency GEM_CURRENCY = new VirtualCurrency(
		name: "Gem",
		description: "Gem",
		itemId: "currency_gem"
	);

	/// <summary>
	/// An itemId ending in this suffix marks the remove-ads pack, which is registered as no
	/// currency and credits nothing when bought.
	/// </summary>
	public string removeAdsItemIdSuffix;
	public CoinPackStoreItem[] coinPacks;
	public CoinPackStoreItem facebookLikeItem;
	public CoinPackStoreItem twitterFollowItem;
	public CoinPackStoreItem youtubeSubscribeItem;
	public CoinPackStoreItem restorePurchasesItem;

	public bool disableForBeta;

	private bool inRestorePurchases;
	/// <summary>
	/// Each hook starts as a no-op lambda, so invoking it with no listener attached does nothing.
	/// </summary>
	public static Action<CoinPackStoreItem> OnPurchaseCompleted = (_) => { };
	public static Action<CoinPackStoreItem> OnPurchaseCancelled = (_) => { };
	public static Action OnRestorePurchasesCompleted = () => { };
	public static Action<string> OnPurchaseFailed = (_) => { };

	/// <summary>
	/// Static, so it outlives scene loads: the first instance to wake persists across scenes, and
	/// every later copy destroys its own GameObject.
	/// </summary>
	protected static bool created = false;

	/// <summary>
	/// Ids of sales already started once; CheckSpecialOffers never starts a listed id again, and
	/// FlushToFileAsString writes the list out.
	/// </summary>
	private List<string> activatedSpecialOffers = new List<string>();
	private ActiveSpecialOffer activeSpecialOffer = null;

	public void Awake() {
		if (!created) {
			DontDestroyOnLoad(gameObject);
			inRestorePurchases = false;
			created = true;
		} else {
			Destroy(gameObject);
		}
	}


	public bool storeReady = false;
	/// <summary>
	/// Order matters: the controller gets its assets before any sale is checked, and storeReady
	/// flips only after both steps.
	/// </summary>
	public void SetStoreReady() {
		StoreController.Initialize(CreateStoreAssets());
		CheckSpecialOffers();
		storeReady = true;
	}

	/// <summary>
	/// Sales are checked in table order, and the first eligible one not yet started wins. Each
	/// entry pairs a start test with an end-time rule; the relative sales end 48 hours (48 * 60
	/// minutes) after they begin.
	/// </summary>
	private static readonly SpecialOfferDef[] specialOfferDefs = new SpecialOfferDef[] {
		// Halloween 2014 - from Oct 30 until Nov 2, expires Nov 3
		new SpecialOfferDef("Halloween2014", "store_sale_halloween2014",
			(DateTime now) => {
				// Compares calendar dates only, so any hour of the last listed day still
				// qualifies; the sale then ends at the midnight that begins the next day.
				return now.Date >= new DateTime(2014, 10, 30) && now.Date <= new DateTime(2014, 11, 2);
			},
			(DateTime startTime) => {
				return new DateTime(2014, 11, 3);
			}
		),

		// Black Friday 2014 - from Nov 27 until Dec 1, expires Dec 2
		new SpecialOfferDef("BlackFriday2014", "store_sale_blackfriday2014",
			(DateTime now) => {
				return now.Date >= new DateTime(2014, 11, 27) && now.Date <= new DateTime(2014, 12, 1);
			},
			(DateTime startTime) => {
				return new DateTime(2014, 12, 2);
			}
		),

		// Christmas 2014 - from Dec 23 until Dec 26, expires Dec 27
		new SpecialOfferDef("Christmas2014", "store_sale_christmas2014",
			(DateTime now) => {
				return now.Date >= new DateTime(2014, 12, 23) && now.Date <= new DateTime(2014, 12, 26);
			},
			(DateTime startTime) => {
				return new DateTime(2014, 12, 27);
			}
		),

		// Three game launches (after the second one)
		new SpecialOfferDef("ThreeLaunchesSale", "store_sale_threelaunchessale",
			(DateTime now) => {
				// True only while the launch count is exactly 3, so this sale can start only
				// during the third launch.
				return TASingleton<PlayerController>.Instance.AppLaunchCount == 3;
			},
			(DateTime startTime) => {
				return startTime.AddMinutes(48 * 60);
			}
		),

		// Weekly sales
		// First Launch + 7 days until +14 days
		new SpecialOfferDef("SecondWeekFromFirstLaunchSale", "store_sale_secondweekfromfirstlaunchsale",
			(DateTime now) => {
				// The window excludes exactly +7 days and includes +14 days from the first launch,
				// measured to the tick rather than by date.
				return now > TASingleton<PlayerController>.Instance.AppFirstLaunchTime.AddDays(7) && now <= TASingleton<PlayerController>.Instance.AppFirstLaunchTime.AddDays(14);
			},
			(DateTime startTime) => {
				return startTime.AddMinutes(48 * 60);
			}
		),
		// First Launch + 21 days until +28 days
		new SpecialOfferDef("FourthWeekFromFirstLaunchSale", "store_sale_fourthweekfromfirstlaunchsale",
			(DateTime now) => {
				return now > TASingleton<PlayerController>.Instance.AppFirstLaunchTime.AddDays(21) && now <= TASingleton<PlayerController>.Instance.AppFirstLaunchTime.AddDays(28);
			},
			(DateTime startTime) => {
				return startTime.AddMinutes(48 * 60);
			}
		)
	};

	/// <summary>
	/// Linear search of the sale table; returns null for an unknown id.
	/// </summary>
	public SpecialOfferDef FindSpecialOfferDef(string id) {
		SpecialOfferDef res = null;
		foreach (SpecialOfferDef def in specialOfferDefs) {
			if (def.id == id) {
				res = def;
				break;
			}
		}
		return res;
	}

	/// <summary>
	/// Does nothing while a sale is still live, so at most one sale runs at a time. Otherwise it
	/// starts the first table entry that has not been activated and whose start test passes now. It
	/// then posts a sale message, records the id and saves the profile so the same sale cannot
	/// start again.
	/// </summary>
	private void CheckSpecialOffers() {
		if (!IsSpecialOfferActive()) {
			DateTime now = DateTime.Now;
			foreach (SpecialOfferDef def in specialOfferDefs) {
				if (!activatedSpecialOffers.Contains(def.id)) {
					if (def.CanStartNow(now)) {
						activeSpecialOffer = new ActiveSpecialOffer();
						activeSpecialOffer.def = def;
						activeSpecialOffer.startTime = now;
						activeSpecialOffer.expirationTime = def.CalcExpirationTime(now);
						TASingleton<MessageManager>.Instance.AddNewSpecialSaleMessage("messages_sale", def.displayName);
						activatedSpecialOffers.Add(def.id);
						TASingleton<PlayerController>.Instance.SaveMyProfile();
						break;
					}
				}
			}
		}
	}


	void Start () {
	}

	public void OpenStore() {
	}

	public List<string> ActivatedSpecialOffers {
		get { return activatedSpecialOffers;  }
		set { activatedSpecialOffers = value; }
	}

	public void CloseStore() {
	}

	/// <summary>
	/// Returns the first pack with a matching id, or null.
	/// </summary>
	private CoinPackStoreItem FindCoinPackById(string itemId) {
		CoinPackStoreItem res = null;
		foreach (CoinPackStoreItem item in coinPacks) {
			if (item.itemId == itemId) {
				res = item;
				break;
			}
		}
		return res;
	}

	public CoinPackStoreItem FindRemoveAdsPack() {
		CoinPackStoreItem res = null;
		foreach (CoinPackStoreItem item in coinPacks) {
			if (IsRemoveAdsPack(item.itemId)) {
				res = item;
				break;
			}
		}
		return res;
	}

	public bool IsRemoveAdsPack(string itemId) {
		return itemId.EndsWith(removeAdsItemIdSuffix);
	}

	/// <summary>
	/// Picks the pack with the fewest gems among packs that give any, not the lowest price. Ties
	/// keep the earlier pack because the test is strict; for example, gem packs of 50, 20 and 20
	/// return the first 20-gem pack.
	/// </summary>
	public CoinPackStoreItem FindCheapestGemPack() {
		CoinPackStoreItem res = null;
		int cheapestGemAmount = int.MaxValue;
		foreach (CoinPackStoreItem item in coinPacks) {
			if (item.gemAmount > 0 && item.gemAmount < cheapestGemAmount) {
				cheapestGemAmount = item.gemAmount;
				res = item;
			}
		}
		return res;
	}

	// Used (instead of proper plugin) in the editor
	private IEnumerator BuyItemInEditor(CoinPackStoreItem item) {
		// Waits 1.5 seconds through Utility, then credits the pack as if the store had confirmed
		// it.
		yield return StartCoroutine(Utility.WaitForRealSeconds(1.5f));
		CoinPackItemPurchased(item);
	}

	public void BuyItem(string itemId) {
		CoinPackStoreItem item = FindCoinPackById(itemId);
		if (item != null) {
			// Captures the multiplier now, so a sale that ends before the store confirms still
			// pays the doubled amount; CoinPackItemPurchased reads this value.
			item.lastPurchaseOfferValue = GetOfferValue();
			// In the editor a delayed coroutine credits the pack, and the store call below runs in
			// every case.
			if (UnityEngine.Application.isEditor) {
				StartCoroutine(BuyItemInEditor(item));
			}
			StoreInventory.BuyItem(itemId);
		}
	}

	public void OnItemPurchased(PurchasableVirtualItem item) {
		// Purchases whose ids are not in coinPacks are ignored.
		CoinPackStoreItem coinPack = FindCoinPackById(item.ItemId);
		if (coinPack != null) {
			CoinPackItemPurchased(coinPack);
		}
	}

	public void OnMarketPurchaseCancelled(PurchasableVirtualItem item) {
		// An unknown id reaches listeners as null.
		OnPurchaseCancelled(FindCoinPackById(item.ItemId));
	}

	public void OnUnexpectedErrorInStore(string message) {
		OnPurchaseFailed(message);
	}

	private void CoinPackItemPurchased(CoinPackStoreItem item) {
		// The remove-ads pack triggers nothing here, not even OnPurchaseCompleted or the profile
		// save.
		if (IsRemoveAdsPack(item.itemId)) {
			// do nothing
		} else {
			// increase real money spent
			TASingleton<BalanceManager>.Instance.IncRealMoneySpent(item.price);

			// get last offer value
			int offerValue = item.lastPurchaseOfferValue;

			// increase coins
			if (item.coinAmount > 0) {
				// Worked example: 500 coins bought during a sale (value 2) add 1000 to both coins
				// and purchased coins, while real money spent grows by the undoubled price.
				int coinAmount = item.coinAmount * offerValue;

				// increase actual coins
				TASingleton<BalanceManager>.Instance.IncCoins(coinAmount);
				TASingleton<BalanceManager>.Instance.IncPurchasedCoins(coinAmount);
			}

			// increase gems
			if (item.gemAmount > 0) {
				int gemAmount = item.gemAmount * offerValue;

				// increase actual gems
				TASingleton<BalanceManager>.Instance.IncGems(gemAmount);
				TASingleton<BalanceManager>.Instance.IncPurchasedGems(gemAmount);
			}

			// The profile is saved before analytics and listeners run.
			TASingleton<PlayerController>.Instance.SaveMyProfile();

			// The currency code is fixed as USD. The offer id is read now, so it is null if the
			// sale ended after BuyItem.
			Analytics.PurchasedCoinPack(item.itemId, "USD", item.price, GetOfferId(), TASingleton<GameDirector>.Instance.GetStoreLastEnteringReason());
			OnPurchaseCompleted(item);
		}
	}

	public int GetCoinBalance() {
		return StoreInventory.GetItemBalance(COIN_CURRENCY.ItemId);
	}

	/// <summary>
	/// Any purchase is inferred from at least 0.1 of real money spent; the remove-ads pack never
	/// adds to that total.
	/// </summary>
	public bool HasUserPerformendAnyPurchase() {
		return GetRealMoneySpent() >= 0.1F;
	}

	public float GetRealMoneySpent() {
		return TASingleton<BalanceManager>.Instance.GetRealMoneySpent();
	}

	public void GiveCoins(int amount) {
		StoreInventory.GiveItem(COIN_CURRENCY.ItemId, amount);
	}

	public void TakeCoins(int amount) {
		StoreInventory.TakeItem(COIN_CURRENCY.ItemId, amount);
	}

	/// <summary>
	/// Multiplier for payouts and shown amounts: 2 during a live sale, otherwise 1.
	/// </summary>
	public int GetOfferValue() {
		return IsSpecialOfferActive() ? 2 : 1;
	}

	public string GetOfferId() {
		return IsSpecialOfferActive() ? ActiveSpecialOffer.def.id : null;
	}

	/// <summary>
	/// Coins and gems are summed; for example, a 100-gem pack shows 200 during a sale.
	/// </summary>
	public int GetCalculatedOfferAmount(CoinPackStoreItem item) {
		return GetOfferValue() * (item.gemAmount + item.coinAmount);
	}

	public bool IsSpecialOfferActive() {
		// IsExpired is also true before the sale's start time, so a sale that has not begun counts
		// as inactive.
		return activeSpecialOffer != null && !activeSpecialOffer.IsExpired();
	}

	public ActiveSpecialOffer ActiveSpecialOffer {
		get { return activeSpecialOffer;  }
		set { activeSpecialOffer = value; }
	}

	/// <summary>
	/// Catalog handed to StoreController.Initialize: the two currencies, the given currency packs,
	/// and no goods or categories.
	/// </summary>
	class StoreAssets : IStoreAssets
	{

		private VirtualCurrencyPack[] currencyPacks;
		private NonConsumableItem[] nonConsumableItems;

		public StoreAssets(VirtualCurrencyPack[] currencyPacks, NonConsumableItem[] nonConsumableItems) {
			this.currencyPacks = currencyPacks;
			this.nonConsumableItems = nonConsumableItems;
		}

		public int GetVersion()
		{
			return 2;
		}

		public VirtualCurrency[] GetCurrencies()
		{
			return new VirtualCurrency[]{ COIN_CURRENCY, GEM_CURRENCY };
		}

		public VirtualGood[] GetGoods()
		{
			return new VirtualGood[]{};
		}

		public VirtualCurrencyPack[] GetCurrencyPacks()
		{
			return currencyPacks;
		}

		public VirtualCategory[] GetCategories()
		{
			return new VirtualCategory[]{};
		}

		public NonConsumableItem[] GetNonConsumableItems() {
			return nonConsumableItems;
		}
	}

	/// <summary>
	/// A pack becomes a coin pack if it has coins, otherwise a gem pack if it has gems. A pack with
	/// both is therefore registered only for coins, and only packs with neither are checked against
	/// the remove-ads suffix.
	/// </summary>
	private IStoreAssets CreateStoreAssets() {
		List<VirtualCurrencyPack> currencyPacks = new List<VirtualCurrencyPack>();
		NonConsumableItem removeAdsItem = null;
		foreach (CoinPackStoreItem item in coinPacks) {
			if (item.coinAmount > 0) {
				currencyPacks.Add(
					new VirtualCurrencyPack(
						name: item.coinAmount + " coins",
						description: "pack of " + item.coinAmount + " coins",
						itemId: item.itemId,
						currencyAmount: item.coinAmount,
						currencyItemId: COIN_CURRENCY.ItemId,
						purchaseType: new PurchaseWithMarket(item.itemId, item.price)
					)
				);
			} else if (item.gemAmount > 0) {
				currencyPacks.Add(
					new VirtualCurrencyPack(
						name: item.gemAmount + " gems",
						description: "pack of " + item.gemAmount + " gems",
						itemId: item.itemId,
						currencyAmount: item.gemAmount,
						currencyItemId: GEM_CURRENCY.ItemId,
						purchaseType: new PurchaseWithMarket(item.itemId, item.price)
					)
				);
			} else if (IsRemoveAdsPack(item.itemId)) {
				removeAdsItem = new NonConsumableItem(item.displayName, item.displayName, item.itemId, new PurchaseWithMarket(item.itemId, item.price));
			}
		}
		return new StoreAssets (currencyPacks: currencyPacks.ToArray(), nonConsumableItems: new NonConsumableItem[]{});
	}

	public void RestorePurchases() {
		// The flag stays set until the store reports a result through OnRestoreTransactions.
		inRestorePurchases = true;
		StoreController.RestoreTransactions();
	}

	public bool InRestorePurchases {
		get { return inRestorePurchases; }
	}

	/// <summary>
	/// Clears the flag whatever the outcome, then notifies listeners; the bool result is not passed
	/// on.
	/// </summary>
	private void OnRestoreTransactions(bool b) {
		inRestorePurchases = false;
		if (OnRestorePurchasesCompleted != null) {
			OnRestorePurchasesCompleted();
		}
	}

	/// <summary>
	/// Writes a '#Store#' header line. Only while a sale is live, it then writes a colon-wrapped
	/// line with the id, start and end as key=value pairs joined by semicolons. Last comes a line
	/// with the comma-joined ids of every started sale, for example
	/// ':activated_special_offers=Halloween2014,ThreeLaunchesSale:'.
	/// </summary>
	public void FlushToFileAsString(TextWriter output) {
		output.Write("#Store#");
		output.WriteLine();
		if (IsSpecialOfferActive()) {
			output.Write(":");
			output.Write("special_offer_id");
			output.Write("=");
			output.Write(ActiveSpecialOffer.def.id);
			output.Write(";");
			output.Write("special_offer_start");
			output.Write("=");
			// Times use a fixed year-month-day'T'hour:minute:second pattern with no time-zone
			// part.
			output.Write(ActiveSpecialOffer.startTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss"));
			output.Write(";");
			output.Write("special_offer_end");
			output.Write("=");
			output.Write(ActiveSpecialOffer.expirationTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss"));
			output.Write(":");
			output.WriteLine();
		}
		output.Write(":");
		output.Write("activated_special_offers");
		output.Write("=");
		output.Write(string.Join(",", activatedSpecialOffers.ToArray()));
		output.Write(":");
		output.WriteLine();
	}

	void OnEnable()
	{
		// Handlers are attached on enable and removed on disable, so a disabled store receives no
		// store events.
		Soomla.Events.OnItemPurchased += OnItemPurchased;
		Soomla.Events.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
		Soomla.Events.OnUnexpectedErrorInStore += OnUnexpectedErrorInStore;
		Soomla.Events.OnRestoreTransactions += OnRestoreTransactions;
	}

	void OnDisable()
	{
		Soomla.Events.OnItemPurchased -= OnItemPurchased;
		Soomla.Events.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
		Soomla.Events.OnUnexpectedErrorInStore -= OnUnexpectedErrorInStore;
		Soomla.Events.OnRestoreTransactions -= OnRestoreTransactions;
	}

}
