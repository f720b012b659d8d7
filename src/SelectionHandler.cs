/*
 * Drives a horizontal picker over the children of an "Items" child: one index marks the selected
 * item, an anchor follows it, and a name label and left/right arrows reflect it. Subclasses call
 * Init in Awake to collect and optionally reorder items, then StartHandler once the UI exists,
 * then UpdateCurrIndex or UpdateSelectedItem as the selection changes. Input arrives as NGUI
 * clicks through OnClick, EasyTouch swipes and the Escape key. The Back, Play, Ok and Select
 * buttons and Escape all reach GoBack, which runs the subclass's ApplyChanges before going to the
 * lobby. TryToUnlock shares the not-enough-coins dialog with the close paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SelectionHandler : MonoBehaviour {
    
    public GUIDialog notEnoughCoinsDialog;

    public SelectionAnchor anchor;


    /// <summary>
    /// Filled by Init in the order ReorderItems returns; currIndex always refers into this list, so
    /// Init must run before any member that reads it.
    /// </summary>
    protected IList<GameObject> items;

    public UIRoot uiRoot;
    public float anchorHeightOffset;
    public GameObject rightButton;
    public GameObject leftButton;
    public UILabel nameLabel;

    public bool useSelectionArrows = true;

    /// <summary>
    /// The bounds checks in OnClick and On_TouchDown keep this within 0..items.Count-1, but
    /// UpdateCurrIndex stores whatever index it is given.
    /// </summary>
    int currIndex;
    /// <summary>
    /// Cleared after an arrow click and restored by EnableClick once the anchor animation time has
    /// passed, so taps during that time are ignored.
    /// </summary>
    private bool acceptClicks = true;
    /// <summary>
    /// Swipe direction already acted on during the current touch; None means no step has been taken
    /// yet.
    /// </summary>
    EasyTouch.SwipeType currSwipeType;

    public GameObject swipeReciever;

    public UILabel balanceLabel;
    public UILabel gemsLabel;

    protected void Init() {
        items = new List<GameObject>();

        // Children are taken in hierarchy order; ReorderItems below may replace that order.
        GameObject itemParent = gameObject.FindChild("Items");
        for (int i = 0, iLen = itemParent.transform.childCount; i < iLen; i++) {
            items.Add(itemParent.transform.GetChild(i).gameObject);
        }

        items = ReorderItems(items);
        currSwipeType = EasyTouch.SwipeType.None;
        UpdateBalanceLabel();
    }

    protected virtual IList<GameObject> ReorderItems(IList<GameObject> allItems) {
        return allItems;
    }

    /// <summary>
    /// Enables the camera under uiRoot and attaches OnClick to every click beneath uiRoot; until
    /// this runs, this class handles no button clicks.
    /// </summary>
    protected void StartHandler() {
        Camera cam = uiRoot.GetComponentInChildren<Camera>();
        cam.gameObject.SetActive(true);
        Utility.NGUIAttachOnclick(uiRoot.gameObject, OnClick, false);
    }

    private void UpdateBalanceLabel() {
        if (balanceLabel != null) {
            balanceLabel.text = Utility.FormatLargeNumber(BalanceManager.Instance.GetCoins());
        }
        
        if (gemsLabel != null) {
            gemsLabel.text = BalanceManager.Instance.GetGems().ToString();
        }
    }

    /// <summary>
    /// Returns index of element with name itemName
    /// Returns -1 if the item wasn't found
    /// </summary>
    /// <param name="itemName"></param>
    /// <returns></returns>
    protected int FindItemIndex(string itemName) {
        int index = -1;
        
        for (int i = 0; i < items.Count; i++) {
            if (items.Get(i).name == itemName) {
                index = i;
                break;
            }
        }

        return index;
    }

    /// <summary>
    /// Tries to pay the unlock price
    /// Shows error message if not enough coins
    /// Plays sound when success
    /// </summary>
    protected bool TryToUnlock(int price, InventoryItemCurrency currency) {
        // Example: with 100 funds in the given currency and a price of 150, nothing is deducted,
        // the dialog opens and false is returned; at a price of 100 the funds drop to 0 and true
        // is returned.
        if (BalanceManager.Instance.GetFunds(currency) >= price) {
            BalanceManager.Instance.ReduceFunds(price, currency);
            UpdateBalanceLabel();
            SoundManager.Instance.PlayCollectAwardSound();
            return true;
        } else {
            // Subclasses get a hook before the dialog shows; the dialog is then shifted 10 units
            // along Vector3.back, toward negative z.
            BeforeDialogShowing(notEnoughCoinsDialog);
            notEnoughCoinsDialog.ShowDialog(true);
            notEnoughCoinsDialog.transform.position = notEnoughCoinsDialog.transform.position + Vector3.back * 10;
            return false;
        }
    }

    /// <summary>
    /// Sets the index and places the anchor above the item at once, without the label, arrow or
    /// subclass updates that UpdateSelectedItem performs; suited to initial placement.
    /// </summary>
    protected void UpdateCurrIndex(int index) {
        currIndex = index;
        anchor.transform.position = items.Get(currIndex).transform.position + Vector3.up * anchorHeightOffset;
    }

    protected int GetCurrIndex() {
        return currIndex;
    }

    protected virtual void UpdateSelectedItem() {
        GameObject selectedItem = items.Get(currIndex);
        SelectableItem item = selectedItem.GetComponent<SelectableItem>();

        // Unlike UpdateCurrIndex, this goes through the anchor's MoveTo instead of setting the
        // position directly.
        anchor.MoveTo(selectedItem.transform.position + Vector3.up * anchorHeightOffset);
        nameLabel.LocalizeLabel(item.GetDisplayName());

        // Arrows show only where a step is possible: with 3 items at index 2 the right arrow hides
        // and the left shows, and at index 0 the reverse; with useSelectionArrows false both stay
        // hidden.
        rightButton.SetActive(useSelectionArrows && currIndex < items.Count - 1);
        leftButton.SetActive(useSelectionArrows && currIndex > 0);
    }

    void On_TouchDown(Gesture gesture) {
        GameObject touched = gesture.pickObject;
        bool moved = false;

        if (TASingleton<GameDirector>.Instance.IsDialogOpen()) {
            return;
        }

        // Acts once per touch: after a step currSwipeType holds that direction, so later TouchDown
        // events reporting the same swipe are ignored until On_TouchUp resets it. Only touches on
        // this object or on swipeReciever count.
        if (currSwipeType != gesture.swipe && touched != null && (touched == this.gameObject || touched == swipeReciever)) {
            if (gesture.swipe == EasyTouch.SwipeType.Left || gesture.swipe == EasyTouch.SwipeType.Right) {
                // A left swipe advances to the next item and a right swipe goes back to the
                // previous one.
                if (gesture.swipe == EasyTouch.SwipeType.Left && currIndex < items.Count - 1) {
                    currIndex++;
                    moved = true;
                } else if (gesture.swipe == EasyTouch.SwipeType.Right && currIndex > 0) {
                    currIndex--;
                    moved = true;
                }

                if (moved) {
                    UpdateSelectedItem();
                    currSwipeType = gesture.swipe;
                }
            }
        }
    }

    void On_TouchUp(Gesture gesture) {
        currSwipeType = EasyTouch.SwipeType.None;
    }

    protected SelectableItem GetSelectedItem() {
        return items.Get(currIndex).GetComponent<SelectableItem>();
    }

    protected GameObject GetItemByIndex(int index) {
        return items.Get(index);
    }

    void Update() {
        // Escape first closes an open dialog; only when no dialog is open does it leave the
        // screen.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (TASingleton<GameDirector>.Instance.IsDialogOpen()) {
                CloseOpenDialog();
            } else {
                GoBack();
            }
        }
    }

    /// <summary>
    /// ApplyChanges runs before GoLobby, so the subclass's selection is applied before the lobby is
    /// requested.
    /// </summary>
    private void GoBack() {
        ApplyChanges();
        TASingleton<GameDirector>.Instance.GoLobby();
    }

    private void OnClick(GameObject go) {
        if (!acceptClicks) {
            return;
        }

        switch (go.name) {
            case "RightButton":
                if (currIndex < items.Count - 1) {
                    // EnableClick is called by name through Invoke, so renaming that method would
                    // leave acceptClicks false and clicks would never be accepted again.
                    acceptClicks = false;
                    Invoke("EnableClick", anchor.animationTime);
                    currIndex++;
                    UpdateSelectedItem();
                }

                break;

            case "LeftButton":
                if (currIndex > 0) {
                    acceptClicks = false;
                    Invoke("EnableClick", anchor.animationTime);
                    currIndex--;
                    UpdateSelectedItem();
                }

                break;
            case "PlayButton":
                GoBack();
                break;
            case "BackButton":
                GoBack();
                break;
            case "OkButton":
                GoBack();
                break;
            case "SelectButton":
                GoBack();
                break;
            case "CloseDialog":
                CloseOpenDialog();

                break;
            // The store receives the subclass type name joined with the button name, e.g.
            // "SiteSelectionBuyCoins" when the handler is a SiteSelection.
            case "BuyCoins":
                BeforeGoingToStore();
                TASingleton<GameDirector>.Instance.GoStore(this.GetType().Name + go.name);
                break;
            case "SaleTip":
                BeforeGoingToStore();
                TASingleton<GameDirector>.Instance.GoStore(this.GetType().Name + go.name);
                break;
            default:
                // Any other button name goes to the subclass, such as the difficulty selectors in
                // SiteSelection.
                HandleClick(go.name);
                break;
        }
    }

    private void EnableClick() {
        acceptClicks = true;
    }

    private void CloseOpenDialog() {
        // Closes notEnoughCoinsDialog, then lets subclasses react through AfterDialogClosing.
        this.notEnoughCoinsDialog.CloseDialog(true);
        AfterDialogClosing(notEnoughCoinsDialog);
    }

    protected virtual void HandleClick(string buttonName) {
        //implemented by descendants
    }

    protected virtual void BeforeDialogShowing(GUIDialog dlg) { }

    protected virtual void BeforeGoingToStore() { }

    protected virtual void AfterDialogClosing(GUIDialog dlg) { }
    protected abstract void ApplyChanges();
    #region unity calls
    /// <summary>
    /// Touch handlers are subscribed only while the component is enabled; the removal in OnDestroy
    /// has no effect when OnDisable has already removed them.
    /// </summary>
    void OnEnable() {
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_TouchUp += On_TouchUp;
    }

    void OnDisable() {
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }

    void OnDestroy() {
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_TouchUp -= On_TouchUp;
    }
    #endregion
}
