/*
 * Runs the bonus-wheel screen. After a short start delay, the tap-to-spin button starts the wheel.
 * The wheel's static OnStoppedSpinning event then awards the selected item (coins, gems or an
 * inventory item) and shows it in a tweened panel. The collect button, revealed 1.5 s later, saves
 * the profile and finishes game over. Start subscribes to the static event and OnDisable
 * unsubscribes.
 */
using UnityEngine;

public class BonusHandler : MonoBehaviour
{
	public BonusWheel bonusWheel;
	public UILabel selectedItemLabel;
	public UILabel selectedItemCountLabel;
	public GameObject selectedItemPanel;
	public UISprite selectedItemSprite;
	public GameObject collectButton;

	/// <summary>
	/// Blocks spinning until EnableSpinning runs, and stays false after the first tap so the wheel
	/// cannot be spun twice.
	/// </summary>
	private bool readyToSpin = false;

	// Use this for initialization
	void Start () {
        BonusWheel.OnStoppedSpinning += this.OnStoppedSpinning;
		
		selectedItemPanel.gameObject.SetActive(false);
		Utility.NGUIAttachOnclick( gameObject, new UIEventListener.VoidDelegate(OnClick), false ); 
		readyToSpin = false;
		collectButton.SetActive(false);
		// Taps on the spin button do nothing for the first 0.1 s after Start.
		Invoke("EnableSpinning", 0.1f);
 
	}

	private void EnableSpinning() {
		readyToSpin = true;
	}

	private void OnStoppedSpinning() {
		TASingleton<SoundManager>.Instance.PlayCollectAwardSound();

    		BonusWheelItem selectedItem = this.bonusWheel.GetSelectedItem();

		if (selectedItem.itemType == BonusWheelItemType.Coins) {
        	C4Localization.LocalizeLabel( selectedItemLabel, "general_coins");
        	selectedItemSprite.spriteName = "msg_bonus_coins";
			TASingleton<BalanceManager>.Instance.IncCoins (selectedItem.amount);
		} else if (selectedItem.itemType == BonusWheelItemType.Gems) {
			selectedItemSprite.spriteName = "msg_bonus_coins";
        	C4Localization.LocalizeLabel( selectedItemLabel, "general_gem");
        	selectedItemSprite.spriteName = "gem";
			TASingleton<BalanceManager>.Instance.IncGems (selectedItem.amount);
		} else {

        	// Any other item type is looked up as the inventory item whose name equals the enum
        	// member's name, and the result is used without a null check, so each such member
        	// needs a matching inventory entry.
        	InventoryItem inventoryItem = TASingleton<InventoryManager>.Instance.FindItemByName(selectedItem.itemType.ToString());
			C4Localization.LocalizeLabel( selectedItemLabel, inventoryItem.GetDisplayName());
        	selectedItemSprite.spriteName = inventoryItem.GetButtonImage ();
			TASingleton<InventoryManager>.Instance.IncUsage(inventoryItem.GetId(), selectedItem.amount);
		}
		
		// Example: an amount of 50 shows "X 50".
		selectedItemCountLabel.text = "X " + selectedItem.amount;
		selectedItemPanel.gameObject.SetActive(true);
		// Reset before Play so the panel tween starts again from its beginning.
		selectedItemPanel.GetComponent<UITweener>().Reset();
		selectedItemPanel.GetComponent<UITweener>().Play(true);
		Invoke("EnableCollection", 1.5f);
	}

	private void EnableCollection() {
		collectButton.SetActive(true);
	}

	void OnClick(GameObject go) {

		switch(go.name) {
		case "TapToSpinButton":
			if(readyToSpin) {
				readyToSpin = false;
				// hide spin button
				go.SetActive(false);
				bonusWheel.StartSpinning();				
			}
			break;
		case "CollectButton":
			TASingleton<PlayerController>.Instance.SaveMyProfile();
			TASingleton<GameDirector>.Instance.GoGameOverFinished();			
			break;
		}
	}

    void Update() {
    }

    void OnDisable() {
        BonusWheel.OnStoppedSpinning -= this.OnStoppedSpinning;
    }
}
