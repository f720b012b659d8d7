/*
 * Holds the player's inventory items in one untyped ArrayList that lives across scene loads, and
 * offers lookups by type, id, name, availability, rank and lock state. SetUsage and ReduceUsage
 * take an item out of the list once its usage reaches zero or below, while IncUsage and
 * UpdateUsageFromWeaponManager only change usage. Items come in one at a time through AddPowerup,
 * or the whole list is replaced by setInventoryItems. FlushToFileAsString writes each item as one
 * delimited text line. BalanceManager reads weapon and upgrade items from here for its coin
 * valuation and analytics.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;

public class InventoryManager  :  TASingleton<InventoryManager>
{
	/// <summary>
	/// Each element is cast to InventoryItem in the foreach loops. Only ClearInventory,
	/// FindItemsByType, FindItemByID, FindItemByName and AddPowerup check the list for null; the
	/// other members assume it exists.
	/// </summary>
	ArrayList inventoryItems;

	protected static bool created = false;

	void Awake ()
	{
		// Same guard as BalanceManager: only the first instance creates the list and survives
		// scene loads.
		if (!created) {
			// Prevent this singleton from getting destroyed when new scenes are loaded!
			DontDestroyOnLoad(this.gameObject);
			created = true;
			
			inventoryItems = new ArrayList();
		} else {
			Destroy(this.gameObject);
		}      


	}

	// Use this for initialization
	void Start ()
	{
		if(TASingleton<GameSettings>.Instance.StaticProfileData){
			Load();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{		
	}
	
	/// <summary>
	/// Returns the live list, not a copy, so a caller's changes alter the inventory.
	/// </summary>
	public ArrayList getInventoryItems ()
	{
		
		return inventoryItems;
	}

	public void ClearInventory() {
		if (inventoryItems != null) {
			inventoryItems.Clear ();
		}
	}

	public System.Collections.Generic.ICollection<InventoryItem> FindItemsByType (InventoryItemType type)
	{
		// Always returns a new list, which is empty when the inventory is null or has no item of
		// that type.
		System.Collections.Generic.ICollection<InventoryItem> foundItems = new System.Collections.Generic.List<InventoryItem> ();

		if (inventoryItems != null) {
			foreach (InventoryItem item in inventoryItems) {
				if (item.GetInventoryItemType () == type) {
					foundItems.Add (item);
				}
			}
		}
		return foundItems;
	}

	/// <summary>
	/// The first item in list order with that id wins; null when none matches.
	/// </summary>
	public InventoryItem FindItemByID (int id)
	{
		InventoryItem foundItem = null;
		
		if (inventoryItems != null) {
			foreach (InventoryItem item in inventoryItems) {
				if (item.GetId () == id) {
					foundItem = item;
					break;
				}
			}
		}
		
		return foundItem;
	}

	public InventoryItem FindItemByName (String name)
	{
		InventoryItem foundItem = null;
		
		if (inventoryItems != null) {
			foreach (InventoryItem item in inventoryItems) {
				// String == compares by exact, case-sensitive characters.
				if (item.GetName () == name) {
					foundItem = item;
					break;
				}
			}
		}
		
		return foundItem;
	}
	
	//Returns the available items
	public ArrayList getAvailabelInventoryItems ()
	{
		// A new list, but it holds the same item objects, so changing an item changes the
		// inventory.
		ArrayList availableItems = new ArrayList ();
		
		foreach (InventoryItem item in inventoryItems) {
			if (item.GetAvailable ()) {
				availableItems.Add (item);
			}
		}
		return availableItems;
	}

	public void setInventoryItems (System.Collections.ArrayList list)
	{
		// Keeps the caller's list by reference; passing null makes the methods without a null
		// check throw.
		inventoryItems = list;
	}

	public void SetUsage (int _inventoryItemid, float _usage)
	{
		// Removal waits until after the loop, because changing an ArrayList while enumerating it
		// throws. If several items share the id, each gets the usage, but only the last one at
		// zero or below is removed. When none qualifies, Remove(null) finds no null element and
		// leaves the list unchanged.
		InventoryItem itemToRemove = null;
		
		foreach (InventoryItem item in inventoryItems) {
			if (item.GetId () == _inventoryItemid) {
				item.SetUsage (_usage);
				
				if (item.GetUsage () <= 0) {
					itemToRemove = item;
				}
			}
		}
		inventoryItems.Remove (itemToRemove);
	    
	}

	public void ReduceUsage (int _inventoryItemid, float _amount)
	{
		// Same removal rule as SetUsage: an item with usage 2 reduced by 2 reaches 0 and is
		// removed.
		InventoryItem itemToRemove = null;
		
		foreach (InventoryItem item in inventoryItems) {
			if (item.GetId () == _inventoryItemid) {
				item.ReduceUsage (_amount);
				
				if (item.GetUsage () <= 0) {
					itemToRemove = item;
				}
			}
		}
		inventoryItems.Remove (itemToRemove);
		
	}

	/// <summary>
	/// Only adds usage and never removes anything.
	/// </summary>
	public void IncUsage (int _inventoryItemid, float _amount)
	{
		foreach (InventoryItem item in inventoryItems) {
			if (item.GetId () == _inventoryItemid) {
			    
				item.IncUsage (_amount);
			}
		}	
	}

	// Load from file
	protected void Load ()
	{
		if(TASingleton<GameSettings>.Instance.StaticProfileData){
			
		}
	}
	
	public override string ToString ()
	{

		// Builds one line for each item by repeated string concatenation; the result is empty for
		// an empty list.
		String str = string.Empty;
		
		foreach (InventoryItem item in inventoryItems) {
			str += "(" + item.GetId () + ") " + item.GetName () + ": remaining usage: " + item.GetUsage() + " Type: " + item.GetInventoryItemType() + "\n";
		}
		
		return str;
	}

	#region GameWorldController

	private void On_GameReady ()
	{
	
	}


	// If there are inventory items whose usage match
	// Weaponmanager items, copy from there
	public void UpdateUsageFromWeaponManager(){
		// Overwrites the usage of each item whose name WeaponManager recognises with that weapon's
		// count. It calls the item's own SetUsage, so a count of 0 leaves the item in the list.
		foreach (InventoryItem item in inventoryItems) {
			if (TASingleton<WeaponManager>.Instance.IsWeapon(item.GetName())){
				int count = TASingleton<WeaponManager>.Instance.GetWeaponCount(item.GetName());
				item.SetUsage(count);
			}
		}	
	}
	
	#endregion
	
	#region GameManager
	
	public void On_GameStop ()
	{
	}

	#endregion


	public void AddPowerup(InventoryItem item){
		// Creates the list when it is missing; there is no duplicate check, so the same item can
		// be added twice.
		if (inventoryItems == null) {
			inventoryItems = new ArrayList();	
		}
		inventoryItems.Add(item);
	}


	/// <summary>
	/// Unlocks all items in the specified rank.
	/// </summary>
	/// <returns>List of items.</returns>
	public System.Collections.Generic.ICollection<InventoryItem> UnlockItems (int rank)
	{
		// Unlocks every locked item whose rank is at or below the given rank and returns just
		// those: rank 3 unlocks locked items of ranks 1, 2 and 3 and skips ones already unlocked.
		System.Collections.Generic.ICollection<InventoryItem> unlockedItems = new System.Collections.Generic.List<InventoryItem>();
		
		foreach (InventoryItem item in inventoryItems) {
			if (item.IsLocked() && item.GetRank() <= rank)
			{
				unlockedItems.Add(item);
				item.SetLocked(false);				
			}
		}
		
		return unlockedItems;
	}

	public InventoryItem FindFirstLockedItemByRank (int rank)
	{
		// Needs an exact rank match; returns the first locked item in list order, or null.
		foreach (InventoryItem item in inventoryItems) {
			if ((item.GetRank() == rank) && item.IsLocked())
				return item;
		}
		return null;
	}

	public bool IsAnyUpgradePurchased()
	{
		bool isAnyUpgradePurchased = false;

		foreach (InventoryItem item in inventoryItems) 
		{
			// The loop does not stop at a match; the result is true if any Upgrade item has usage
			// above zero.
			if (item.GetInventoryItemType() == InventoryItemType.Upgrade && item.GetUsage() > 0)
			{
				isAnyUpgradePurchased = true;
			}
		}

		return isAnyUpgradePurchased;
	}

	public void FlushToFileAsString (TextWriter output)
	{
		// Writes a "#Powerups#" header line, then one line for each item, shaped
		// ":id=...;name=...;...;type=...:". Null text fields are written as empty values, bools as
		// True or False, and enums by name.
		output.Write("#Powerups#");
		output.WriteLine();
		
		foreach (InventoryItem item in inventoryItems) {
			output.Write(":");
			output.Write("id");
			output.Write("=");
			output.Write((item.GetId()));
			output.Write(";");
			
			output.Write("name");
			output.Write("=");
			if (item.GetName() != null) output.Write((item.GetName()));
			output.Write(";");
			
			output.Write("description");
			output.Write("=");
			if (item.GetDescription() != null) output.Write((item.GetDescription()));
			output.Write(";");
			
			output.Write("details");
			output.Write("=");
			if (item.GetDetails() != null) output.Write((item.GetDetails()));
			output.Write(";");
			
			output.Write("usage");
			output.Write("=");
			output.Write((item.GetUsage()));
			output.Write(";");
			
			output.Write("buttonImage");
			output.Write("=");
			if (item.GetButtonImage() != null) output.Write((item.GetButtonImage()));
			output.Write(";");
			
			output.Write("runTimeLimit");
			output.Write("=");
			output.Write((item.GetRunTimeLimit()));
			output.Write(";");
			
			output.Write("available");
			output.Write("=");
			output.Write((item.GetAvailable()));
			output.Write(";");
			
			output.Write("locked");
			output.Write("=");
			output.Write((item.IsLocked()));
			output.Write(";");

			output.Write("isNew");
			output.Write("=");
			output.Write((item.GetIsNew()));
			output.Write(";");

			output.Write("rank");
			output.Write("=");
			output.Write((item.GetRank()));
			output.Write(";");
			
			output.Write("price");
			output.Write("=");
			output.Write((item.GetPrice()));
			output.Write(";");

			output.Write("currency");
			output.Write("=");
			output.Write(item.GetCurrency());
			output.Write(";");

			output.Write("type");
			output.Write("=");
			output.Write(item.GetInventoryItemType());
			output.Write(":");
			output.WriteLine();
		}
	}

	#region UNITY MONOBEHAVIOR METHODS
	
	/// <summary>
	/// Both handlers are empty, so these subscriptions have no effect on the inventory.
	/// </summary>
	void OnEnable ()
	{
		GameWorldController.On_GameReady += On_GameReady;
		GameManager.On_GameStop += On_GameStop;
	}
	
	void OnDisable ()
	{
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
	}
	
	void OnDestroy ()
	{
		GameWorldController.On_GameReady -= On_GameReady;
		GameManager.On_GameStop -= On_GameStop;
	}

	#endregion
}
