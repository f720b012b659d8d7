/*
 * Fills the rank-up dialog in Start with the player's current rank. Of the items unlocked by the
 * last promotion, it features the first one whose rank matches; if none matches, the unlock
 * section is hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankNotificationDialog : MonoBehaviour {

	public UILabel subtitleLabel;
	public UILabel rankLabel;

	public GameObject unlockedItemContainer;
	public UILabel unlockedIndText;
	public UISprite unlockedItemImage;
	public UILabel unlockedItemText;

	void Awake()
	{
	}

	private InventoryItem GetUnlockedItem()
	{
		int rank = RankManager.Instance.GetRank();
				
		InventoryItem item = null;
		
		ICollection<InventoryItem> items = RankManager.Instance.GetLastPromotionUnlockedItems();
		
		// A null or empty unlock list gives null.
		if(items != null && items.Count > 0)
		{
			foreach(InventoryItem curItem in items)
			{
				if(curItem.GetRank() == rank)
				{
					item = curItem;
					break;
				}
			}
		}
		
		return item;
	}

	// Use this for initialization
	void Start () {
		int rank = RankManager.Instance.GetRank();

		C4Localization.LocalizeLabel ( subtitleLabel , "gameover_rank_msg" , rank.ToString () );

		rankLabel.text = rank.ToString();

		InventoryItem unlockedItem = GetUnlockedItem ();

		if(unlockedItem != null)
		{
			unlockedItemContainer.SetActive(true);
			// Stays empty if the item type has no case below.
			string indSearchKey = string.Empty;
			switch(unlockedItem.GetInventoryItemType())
			{
				case InventoryItemType.Weapon: { indSearchKey = "gameover_rank_unlock_weapon"; break; }
				case InventoryItemType.Powerup: { indSearchKey = "gameover_rank_unlock_powerup"; break; }
				case InventoryItemType.Upgrade: { indSearchKey = "gameover_rank_unlock_upgrade"; break; }
				case InventoryItemType.CarAddon: { indSearchKey = "gameover_rank_unlock_caraddon"; break; }
			}

			C4Localization.LocalizeLabel ( unlockedIndText , indSearchKey );
			unlockedItemImage.spriteName = unlockedItem.GetButtonImage();
			// The item's display name is used as a localization key.
			C4Localization.LocalizeLabel( unlockedItemText , unlockedItem.GetDisplayName () );
		}
		else
		{
			unlockedItemContainer.SetActive(false);
		}
	}
}
