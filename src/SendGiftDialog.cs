/*
 * Runs a dialog that sends a trick or treat to another player. FillData stores the recipient,
 * clears the selection and fills the header and both button grids. Each button click goes through
 * OnGiftClick to SetSelectedPU, which redraws the selection area. SendSelectedGift packs the
 * chosen power-up into a Trick or Treat and sends it by type name, gift name and recipient. On
 * success it deducts coins, logs analytics and saves the profile, then clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class SendGiftDialog : MonoBehaviour {
		
	private Leader to;
	
	private LeaderboardDialog leaderboardDialog;
	
	private PUObject selectedPU;
	
	void Awake() {
		leaderboardDialog = Utility.FindComponentIncludingParents<LeaderboardDialog>(gameObject);
	}
	
	public void FillData(Leader to) {
		this.to = to;
		this.selectedPU = null;
		FillBackground();
		FillHeader();
		FillButtons(gameObject.FindChild("TricksPanel"), GiftType.Trick);
		FillButtons(gameObject.FindChild("TreatsPanel"), GiftType.Treat);
		UpdateSelectionArea();
	}
	
	public bool CanBuySelectedGift() {
		// The comparison is strict: with 100 coins, a gift priced 100 cannot be bought but one
		// priced 99 can.
		return selectedPU != null && TASingleton<BalanceManager>.Instance.GetCoins() > selectedPU.price;
	}
	
	public Gift PackSelectionIntoAGift() {
		Gift gift = null;
		if (this.selectedPU != null) {
			// Power-ups flagged isBad become Tricks and all others become Treats; both carry the
			// recipient's username and the power-up name.
			if (selectedPU.isBad) {
				gift = new Trick();
			} else {
				gift = new Treat();
			}
			gift.to = to.username;
			gift.giftName = selectedPU.name;
		}
		return gift;
	}

	/// <summary>
	/// Does nothing when no power-up is selected, and the callback is then never invoked.
	/// </summary>
	public void SendSelectedGift(Action<bool> callback) {
		Gift gift = PackSelectionIntoAGift();
		if (gift != null) {
			UpdateSelectionArea();
			// Read now because a click or the reply handler can replace or clear selectedPU before
			// the send completes.
			var price = selectedPU.price;
			TASingleton<FacebookManager>.Instance.SendGiftToFriend(gift.GetType().Name, gift.giftName, gift.to, (success) => {
                if (success)
                {
				    // Coins are taken only after a successful send, at the price captured when
				    // the gift was sent.
				    TASingleton<BalanceManager>.Instance.ReduceCoins(price);
                    if (gift is Trick)
                    {
                        Analytics.TrickSent(gift.giftName);
                    }
                    else if (gift is Treat)
                    {
                        Analytics.TreatSent(gift.giftName);
                    }
                    TASingleton<PlayerController>.Instance.SaveMyProfile();
                }
                // The callback also runs on failure, and the selection is cleared in either case,
                // which also hides the send button.
                callback(success);
			    SetSelectedPU(null);
            });
		}
	}
	
	private void FillBackground() {
	}
	
	private void FillHeader() {
		GameObject panel = gameObject.FindChild("HeaderPanel");
		C4Localization.LocalizeLabel(panel.FindChild("PlayerName").GetComponent<UILabel>(), "weeklyrace_surprise", to.firstName);
		TASingleton<FacebookManager>.Instance.AssignPlayerPictureToTexture(to.username, panel.FindChild("Picture").GetComponent<UITexture>());
	}
	
	private void UpdateSelectionArea() {
		GameObject HeaderPanel = this.gameObject.FindChild("HeaderPanel");
		GameObject selectionPanel = this.gameObject.FindChild("SelectedGiftPanel");
		GameObject sendButton = this.gameObject.FindChild("DoSendGiftButton");
		
		bool hasSelectedPU = selectedPU != null;
		
		// With no selection, the send button and icon hide and the help text shows in their place.
		sendButton.gameObject.SetActive(hasSelectedPU);
		selectionPanel.FindChild("Unknown").SetActive(!hasSelectedPU);
		selectionPanel.FindChild("Icon").SetActive(hasSelectedPU);
		
		if (hasSelectedPU) {
			selectionPanel.FindChild("Icon").GetComponent<UISprite>().spriteName = selectedPU.thumbnail.spriteName;
			C4Localization.LocalizeLabel(selectionPanel.FindChild("Text").GetComponent<UILabel>(), selectedPU.description);
			sendButton.FindChild("Price").GetComponent<UILabel>().text = "" + selectedPU.price;
		} else {
			C4Localization.LocalizeLabel(selectionPanel.FindChild("Text").GetComponent<UILabel>(), "weeklyrace_click_help");
		}
	}
	
	private void FillButtons(GameObject panel, GiftType giftType) {
		GameObject grid = panel.FindChild("Grid");
		
		bool buildTricks = (giftType == GiftType.Trick);
		// Tricks list every bad power-up, and treats list only the good purchasable ones. Both are
		// sorted by ascending price, so Button0 holds the cheapest.
		List<PUObject> pus = buildTricks ? TASingleton<PUManager>.Instance.GetAllBadPowerups() : TASingleton<PUManager>.Instance.GetAllGoodPurchasablePowerups();
		pus.Sort((pu1, pu2) => pu1.price.CompareTo(pu2.price));
		
		int childCount = grid.transform.childCount;
		string prefix = "Button";
		int prefixLength = prefix.Length;
		for (int i = 0; i < childCount; ++i) {
			GameObject child = grid.transform.GetChild(i).gameObject;
			if (!child.name.StartsWith(prefix)) {
				continue;
			}
			// A child named "Button3" maps to index 3 of the sorted list and is hidden if only
			// three power-ups exist. A name whose rest is not an integer makes int.Parse throw.
			int iPU = int.Parse(child.name.Substring(prefixLength));
			if (iPU < pus.Count) {
				child.SetActive(true);
				PUObject pu = pus[iPU];
				child.FindChild("Icon").GetComponent<UISprite>().spriteName = pu.thumbnail.spriteName;
				child.FindChild("Price").GetComponent<UILabel>().text = "" + pu.price;
				C4Localization.LocalizeLabel(child.FindChild("Name").GetComponent<UILabel>(), pu.displayName);
				child.GetComponent<GiftButton>().pu = pu;
				// The handler is assigned rather than added, so repeated FillData calls leave one
				// click handler per button.
				child.GetComponent<GiftButton>().OnGiftClick = OnGiftClick;
			} else {
				child.SetActive(false);
			}
		}		
	}
	
	public PUObject GetSelectedPU() {
		return selectedPU;
	}
	
	public Leader GetTo() {
		return to;
	}
	
	public void SetSelectedPU(PUObject pu) {
		this.selectedPU = pu;
		UpdateSelectionArea();
	}
	
	private void OnGiftClick(GiftButton button) {
		SetSelectedPU(button.pu);
	}
	
}
