/*
 * Drives the in-game dialog offered when gems run short: Show fills the text from the cheapest gem
 * pack, and a click either starts a store purchase or closes the dialog. Clicks from child buttons
 * arrive through one NGUI handler attached in Awake and are told apart by the clicked object's
 * name. ShowStoreError swaps in a failure message once a purchase cannot reach the store.
 */
using UnityEngine;

public class BuyGemsDialog : MonoBehaviour
{
    public GameObject buyGemsButton;
    public UILabel label;
    public UILabel priceText;

    private void Awake()
    {
        Utility.NGUIAttachOnclick(gameObject, OnClick);
    }

    private void OnClick(GameObject go)
    {
        // Only the two named buttons act; any other clicked child falls through to the empty
        // default.
        switch (go.name)
        {
            case "BuyGemsButton":
                C4Localization.LocalizeLabel(label, "gamescene_contacting_store");
                // Hiding the button while the store is contacted means it cannot be pressed a
                // second time; Show turns it back on.
                buyGemsButton.SetActive(false);
                
                var packItemId = TASingleton<StoreManager>.Instance.FindCheapestGemPack().itemId;
                TASingleton<StoreManager>.Instance.BuyItem(packItemId);
                break;
            
            case "CloseButton":
                Analytics.CancelledGemPurchaseForSaveMe(false);
                Hide();
                break;

            default:
                break;
        }        
    }

    public void Show()
    {
        // An already visible dialog is left as is, so the store reason and labels are set once per
        // opening.
        if (!gameObject.activeSelf)
        {
            TASingleton<GameDirector>.Instance.SetStoreLastEnteringReason("InGameBuyGemsDialog");

            CoinPackStoreItem gemPack = TASingleton<StoreManager>.Instance.FindCheapestGemPack();
            buyGemsButton.SetActive(true);
            C4Localization.LocalizeLabel(label, "gamescene_gems_missing_2", "1",
                TASingleton<StoreManager>.Instance.GetCalculatedOfferAmount(gemPack).ToString());
            // The price uses two decimals, so a price of 1.5 shows as "$1.50".
            C4Localization.LocalizeLabel(priceText, "gamescene_gems_missing_3", "$" + gemPack.price.ToString("f2"));

            gameObject.GetComponent<GUIDialog>().ShowDialog();
        }
    }

    public void Hide()
    {
        gameObject.GetComponent<GUIDialog>().CloseDialog();
    }

    public void ShowStoreError()
    {
        buyGemsButton.SetActive(false);
        // This text is set directly and is not localized like the other labels.
        label.text = "Connection to store failed";
    }
}
