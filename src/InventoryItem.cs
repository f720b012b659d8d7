/*
 * Describes one shop or inventory entry: identity, display text, usage amount, rank, lock state,
 * price and currency. Most members are plain getters and setters over private fields; the computed
 * ones derive an unlock price from the player's rank via the RankManager singleton, and a package
 * amount from the Bomb component of the weapon prefab that WeaponManager returns for the item's
 * name.
 */
using UnityEngine;

public class InventoryItem {

	private int id;
	private string name;
	private string description;
	private string details;
	private float usage;
	private string buttonImage;
	private float runTimeLimit;
	private bool available;
	private bool locked;
	private bool isNew;
	private int rank;
	private int price;
	private InventoryItemType type;
	private InventoryItemCurrency currency;
	
	public InventoryItem (int _id, 
	                      string _name, 
	                      bool _available, 
	                      bool _isNew, 
	                      int _rank, 
	                      int price, 
	                      InventoryItemCurrency _currency,
	                      int type, 
	                      bool _locked = false,
	                      string _buttonImage = "", 
	                      float _runTimeLimit = 0, 
	                      float _usage = 10, 
	                      string _description = "",
	                      string _details = "")
	{
		id = _id;
		name = _name;
		usage = _usage;
		description = _description;
		buttonImage = _buttonImage;
		runTimeLimit = _runTimeLimit;
		available = _available;
		isNew = _isNew;
		rank = _rank;
		locked = _locked;
		this.price = price;
		// The raw int is cast to the enum without a range check, so a number with no named value
		// is stored as is.
		this.type = (InventoryItemType)type;
		details = _details;
		currency = _currency;
	}

	public void SetDescription (string _description) {
		description = _description;
	}

	public void SetDetails (string _details) {
		details = _details;
	}

	public int GetId () {
		return id;
	}

	public string GetName () {
		return name;
	}

	public string GetDescription () {
		return description;
	}

	public string GetDetails () {
		return details;
	}

	public string GetDisplayName () {
		// Only null falls back to the name; an empty description, the constructor default, is
		// returned as is.
		return description != null ? description : name;
	}

	public void SetDisplayName(string newName) {
		description = newName;
	}

	public string GetMultiLineDisplayName() {
		// Each space becomes a line break, so a two-word name is shown on two lines.
		return GetDisplayName ().Replace (' ', '\n');
	}

	public float GetUsage () {
		return usage;
	}

	public int GetUsageAsInt () {
		// Mathf.RoundToInt returns the even integer on an exact half, so 2.5 gives 2 and 3.5 gives
		// 4.
		return Mathf.RoundToInt (usage);
	}

	public void SetUsage (float _usage) {
		usage = _usage;
	}

	public void ReduceUsage (float _amount) {
		// No bounds are applied here, so repeated reductions can take usage below zero.
		usage -= _amount;
	}

	public void IncUsage (float _amount) {
		usage += _amount;
	}

	public string GetButtonImage () {
		return buttonImage;
	}
	
	public float GetRunTimeLimit () {
		return runTimeLimit;
	}
	
	public void SetLocked (bool locked) {
		this.locked = locked;
	}

	public bool GetAvailable () {
		return available;
	}

	public bool GetIsNew () {
		return isNew;
	}

	public int GetRank () {
		return rank;
	}

	public void SetRank(int rank) {
		this.rank = rank;
	}

	public bool IsLocked () {
		return locked;
	}

	public int GetPrice () {
		return price;
	}
	
	public InventoryItemCurrency GetCurrency () {
		return currency;
	}

	public void SetCurrency(InventoryItemCurrency _currency) {
		currency = _currency;
	}

	public int GetPriceToUnlock () {
		if (!locked)
			return 0;

		// The cost is rank times 500 for each rank the player still lacks: an item of rank 5 seen
		// by a player of rank 3 costs 2500 * 2 = 5000, and a player at rank 5 or above pays 0.
		int priceMultiplier = rank * 500;
		var levelGap = Mathf.Max (rank - TASingleton<RankManager>.Instance.GetRank(), 0);
		return levelGap * priceMultiplier;
	}

	public int GetPriceToUnlockOrBuy () {
		if (locked) {
			return GetPriceToUnlock ();
		} else {
			return GetPrice();
		}
	}

	public void SetPrice (int price) {this.price = price;}

	public bool RequiresPurchase()
	{
		return price > 0;
	}

	public int GetPackageAmount () {
		// Stays 1 when no prefab is found for the name or the prefab has no Bomb component.
		int packageAmount = 1;
		GameObject weaponPrefab = TASingleton<WeaponManager>.Instance.GetWeaponPrefab(name);
		if (weaponPrefab != null)
		{
			Bomb bomb = weaponPrefab.GetComponent<Bomb>();
			if (bomb != null)
			{
				packageAmount = bomb.defaultPackageAmount;
			}
		}
		return packageAmount;
	}

	public InventoryItemType GetInventoryItemType () {
		return type;
	}

	public override string ToString () {
		string r = "InventoryItem: \n"
			+ "ID:" + id + " Name:" + name + " Available:" + available + "\n"
				+ "Decription:" + description + " Usage:" + usage + " ButtonImage:" + buttonImage + "\n"
				+ "RunTimeLimit:" + runTimeLimit + " New:" + isNew + " Rank ID:" + rank
				+ " Locked:" + locked + " Type:" + type + "\n"
				+ "Price:" + price;
				
		return r;
	}
}
