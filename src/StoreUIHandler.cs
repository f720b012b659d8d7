/*
 * Drives the store screen. Start opens the store through StoreManager, fills the balance labels
 * and starts the sale coroutine. Button clicks go through OnClick, Escape and the back button
 * leave through CloseStore, and StoreManager purchase events are handled only while the component
 * is enabled. Each handler updates the labels or the shared message dialog.
 */
using UnityEngine;
using System.Collections;
using System;

public class StoreUIHandler : MonoBehaviour {
    
    public UILabel coinsLabel;
    public UILabel gemsLabel;
    public UILabel saleTimeLabel;
    public UIPanel salePanel;

    public GameObject betaMessage;
    public GameObject uiItemsContainer;

    public AudioSource coinsAddedSound;

    string saleTimestr;

	// Use this for initialization
	void Start () {
        // All clicks under this object go to OnClick, which dispatches on the clicked object's
        // name.
        Utility.NGUIAttachOnclick(this.gameObject, new UIEventListener.VoidDelegate(OnClick));

        UpdatePlayerData();
		TASingleton<StoreManager>.Instance.OpenStore();
        Analytics.EnteredStore(TASingleton<StoreManager>.Instance.GetOfferId(), TASingleton<GameDirector>.Instance.GetStoreLastEnteringReason());

        StartCoroutine(CheckForSale());
        saleTimestr = Localization.Localize("store_sale_time_left");
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyDown(KeyCode.Escape))
		{
            if(!TASingleton<GameDirector>.Instance.IsDialogOpen())
			    CloseStore();
		}
	}

    /// <summary>
    /// Shows or hides the sale panel once the store is ready. Then every half second it updates the
    /// remaining time, or hides the panel and refreshes the items when the offer has ended.
    /// </summary>
    IEnumerator CheckForSale() {
        
        //snapshot of active status
        while(!TASingleton<StoreManager>.Instance.storeReady) {
            yield return new WaitForSeconds(0.1f);
        }

        ActiveSpecialOffer specialOffer = TASingleton<StoreManager>.Instance.ActiveSpecialOffer;
        bool isSpecialOfferActive       = (specialOffer != null && specialOffer.IsActive());

        NGUITools.SetActive(salePanel.gameObject, isSpecialOfferActive);

        while(this != null) {

            yield return new WaitForSeconds(0.5f);

            specialOffer    = TASingleton<StoreManager>.Instance.ActiveSpecialOffer;
            isSpecialOfferActive = (specialOffer != null && specialOffer.IsActive());

            if(saleTimeLabel != null && isSpecialOfferActive) {

                System.TimeSpan ts = specialOffer.GetRemainingTime();

                if(ts.Ticks > 0) {

                    if(ts.TotalHours > 1) {
                        // Example: 2 hours 5 minutes 9 seconds prints the prefix then
                        // "02h:05m:09s"; under an hour only minutes and seconds are shown.
                        saleTimeLabel.text = string.Format("{0} {1:00h}:{2:00m}:{3:00s}" , saleTimestr, Math.Floor(ts.TotalHours), ts.Minutes, ts.Seconds);
                    } else {
                        saleTimeLabel.text = string.Format("{0} {1:00m}:{2:00s}" , saleTimestr, ts.Minutes, ts.Seconds);
                    } 
                }
            }
            else if(!isSpecialOfferActive && salePanel.gameObject.activeSelf) {
                //show again
                NGUITools.SetActive(salePanel.gameObject, isSpecialOfferActive);

                // Only active items are refreshed, so they can redraw without sale pricing.
                StoreUIItem[] items = uiItemsContainer.GetComponentsInChildren<StoreUIItem>(false);

                foreach(StoreUIItem item in items) {
                    item.UpdateUI();
                }

            }
        }
    }
    
    void UpdatePlayerData()
    {      
        if(coinsLabel!=null) {
            coinsLabel.text = Utility.FormatLargeNumber(TASingleton<BalanceManager>.Instance.GetCoins());
        }
        
        if(gemsLabel!=null) {
            gemsLabel.text = TASingleton<BalanceManager>.Instance.GetGems().ToString();
        }
    }
    
    /// <summary>
    /// Plays the pop-up's scale tween in reverse and deactivates it once the tween's duration has
    /// passed.
    /// </summary>
    void HideBetaMessage() {
        betaMessage.SetActive(true);
        betaMessage.GetComponent<TweenScale>().enabled = true;
        betaMessage.GetComponent<TweenScale>().Play(false);
        Invoke("DeactivateBetaMessage", betaMessage.GetComponent<TweenScale>().duration);
    }
    
    void DeactivateBetaMessage() {
        betaMessage.SetActive(false);
    }

    void OnClick(GameObject go)
    {
		// Clicks are ignored while a dialog is open; Update applies the same rule to Escape.
		if (TASingleton<GameDirector>.Instance.IsDialogOpen())
			return;

        switch(go.name)
        {
        case "BackButton":
            CloseStore();
            break;
        case "BuyItemButton":
            if(TASingleton<StoreManager>.Instance.disableForBeta) {
                
                // While the pop-up is visible, more clicks neither restart it nor schedule another
                // hide.
                if(!betaMessage.activeSelf) {
                    betaMessage.SetActive(true);
                    betaMessage.GetComponent<TweenScale>().enabled = true;
                    betaMessage.GetComponent<TweenScale>().Play();
                    
                    Invoke("HideBetaMessage", 4);
                }
                
            } else {
				
				// The clicked button can sit deep inside an item, so the item is found by walking
				// up the parents.
				StoreUIItem item = Utility.FindComponentIncludingParents<StoreUIItem>(go);
				
				// A "contacting" dialog is shown before selection for restores and paid items;
				// free items go straight through.
				if(item.itemType == StoreItemType.RESTORE_PURCHASES)
				{
					TASingleton<GUIObjects>.Instance.messageDialog.ShowMessage("store_restore_purchases_title", "store_pkg_contacting", "clock", false, null);
				}
				else if(!item.IsFree())	
				{
                    TASingleton<GUIObjects>.Instance.messageDialog.ShowMessage("general_purchase", "store_pkg_contacting", "clock", false, null);
                }
				
				item.HandleSelection();
				UpdatePlayerData();
            }
            break;
        }
        
    }

    void CloseStore() {
        // Cancels a pending beta pop-up hide so it cannot run after the store is closed.
        CancelInvoke();
        TASingleton<StoreManager>.Instance.CloseStore();

        TASingleton<GameDirector>.Instance.GoBack();
    }

    //Event handlers
    void OnPurchaseCompleted(CoinPackStoreItem item)
    {
        UpdatePlayerData();
        coinsAddedSound.Play();
        
        // Amounts shown are multiplied by the offer value; 1000 coins with a value of 2 display as
        // 2000.
        int offerValue = item.lastPurchaseOfferValue;

        // During a restore no per-item message is set.
        if(!TASingleton<StoreManager>.Instance.InRestorePurchases)
        {
            if(item.coinAmount > 0)
            {
                TASingleton<GUIObjects>.Instance.messageDialog.SetMessage( "store_purchase_coins_title", "store_coins_added", "success_icon", null, Utility.FormatLargeNumber(item.coinAmount * offerValue));
            }
            else if(item.gemAmount > 0)
            {
                TASingleton<GUIObjects>.Instance.messageDialog.SetMessage( "store_purchase_gems_title", "store_gems_added", "success_icon", null, Utility.FormatLargeNumber(item.gemAmount * offerValue));
            }
            else if(TASingleton<StoreManager>.Instance.IsRemoveAdsPack(item.itemId))
	        {
	            TASingleton<GUIObjects>.Instance.messageDialog.SetMessage( "store_remove_ads_title", "store_remove_ads_body", "success_icon", null);
	        }
        }
    }
	
	void OnPurchaseCancelled(CoinPackStoreItem item)
	{
        TASingleton<GUIObjects>.Instance.messageDialog.HideMessage();
	}
	
	void OnPurchaseFailed(string message)
	{
		TASingleton<GUIObjects>.Instance.messageDialog.SetMessage("store_purchase_error_title", "store_purchase_error_body", "failed_icon", null);
	}
	
	void OnRestorePurchasesCompleted()
	{
		TASingleton<GUIObjects>.Instance.messageDialog.SetMessage("store_purchase_restore_title", "store_purchase_restore_body", "success_icon", null);
	}
    
    void OnEnable()
    {
    	// Subscribing here and unsubscribing in OnDisable keeps a disabled store screen from
    	// reacting to purchase events.
    	StoreManager.OnPurchaseCompleted += OnPurchaseCompleted;
		StoreManager.OnPurchaseFailed += OnPurchaseFailed;
       	StoreManager.OnPurchaseCancelled += OnPurchaseCancelled;
		StoreManager.OnRestorePurchasesCompleted += OnRestorePurchasesCompleted;
    }
    
    void OnDisable()
    {
    	StoreManager.OnPurchaseCompleted -= OnPurchaseCompleted;
		StoreManager.OnPurchaseFailed -= OnPurchaseFailed;
       	StoreManager.OnPurchaseCancelled -= OnPurchaseCancelled;
		StoreManager.OnRestorePurchasesCompleted -= OnRestorePurchasesCompleted;

    }
}
