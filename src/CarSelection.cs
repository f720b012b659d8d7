/*
 * Drives the car selection screen on top of SelectionHandler. Cars are sorted by their model index
 * and laid out along x. The starting car and material come from the last store visit, or else from
 * GameSettings. Each selection change refreshes the skin, the color buttons, the ratings and the
 * lock state. ApplyChanges saves an unlocked choice and clears the remembered visit, which
 * BeforeGoingToStore sets.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class CarSelection : SelectionHandler {

    /// <summary>
    /// Orders car GameObjects by the position of their name in CarModelManager's model list, so
    /// their order in the scene does not matter.
    /// </summary>
    private class CarItemComparison : IComparer<GameObject> {
        public int Compare(GameObject o1, GameObject o2) {
            return TASingleton<CarModelManager>.Instance.GetModelIndex(o1.name).CompareTo(TASingleton<CarModelManager>.Instance.GetModelIndex(o2.name));
        }
    }

	//Car model camera
	public Camera camera3D;
	public Camera topmostCamera;
	// Color buttons
	public GameObject[] colorButtons;
	// Ok button
	public GameObject okButton;
    public GameObject unlockButton;
    public GameObject lockedIcon;
	// Ratings
	public RatingBar healthRating;
	public RatingBar speedRating;
	
	void Awake() {
		Init();
		
		// A model remembered from a store visit takes precedence over the saved setting. A null or
		// empty value means nothing was remembered.
		string currCarModel = !string.IsNullOrEmpty(TASingleton<CarModelManager>.Instance.lastVisitedModel) ? TASingleton<CarModelManager>.Instance.lastVisitedModel : TASingleton<GameSettings>.Instance.CarModel;
		string currCarMaterial = !string.IsNullOrEmpty(TASingleton<CarModelManager>.Instance.lastVisitedMaterial) ? TASingleton<CarModelManager>.Instance.lastVisitedMaterial : TASingleton<GameSettings>.Instance.CarMaterial;
		
		// A saved model that is not among the cars falls back to the first car.
		int currIndex = FindItemIndex(currCarModel);
		if (currIndex < 0) {
			currIndex = 0;
		}
		//Define which item is selected
		UpdateCurrIndex(currIndex);
		//Select the correct material for the item.
		GetSelectedCarItem().SetMaterial(GetItemByIndex(currIndex).GetComponent<CarItem>().FindMaterial(currCarMaterial));
	}
	
	protected override IList<GameObject> ReorderItems(IList<GameObject> allItems) {
		List<GameObject> orderedItems = new List<GameObject>(allItems);
		orderedItems.Sort(new CarItemComparison());
		
		
		// Places the sorted cars 5 units apart on local x and keeps y and z, so the third car
		// lands at x = 10.
		int xPosition = 0;
		foreach(GameObject item in orderedItems) {
            item.transform.localPosition = new Vector3(xPosition, item.transform.localPosition.y, item.transform.localPosition.z);
            
            xPosition += 5;
		}

		return orderedItems;
	}
	
	// Use this for initialization
	void Start () {
		StartHandler();
		UpdateSelectedItem();
	}
	
	/// <summary>
	/// Reapplies the item's stored material index so the car skin shows the newly selected model
	/// and color before the buttons and lock state are redrawn.
	/// </summary>
	protected override void UpdateSelectedItem() {
		//Called when the current item selected is changed
		base.UpdateSelectedItem();
		// update carskin
		GetSelectedCarItem().SetMaterial(GetSelectedCarItem().GetSelectedMaterialIndex());
		//Update the colors
		UpdateColorButtons();
        UpdateAvailability();
	}

    private void UpdateAvailability() {
        var carModel = TASingleton<CarModelManager>.Instance.FindModelByName(GetSelectedCarItem().name);

        okButton.SetActive(! carModel.locked);
        unlockButton.SetActive(carModel.locked);
        lockedIcon.SetActive(carModel.locked);

        healthRating.Rating = carModel.healthRating;
        speedRating.Rating = carModel.speedRating;
        
        if (carModel.locked) {
            // Resetting the tween before enabling it restarts the locked icon's scale animation
            // each time a locked car is shown.
            lockedIcon.GetComponent<TweenScale>().Reset();
            lockedIcon.GetComponent<TweenScale>().enabled = true;
        }

        if (carModel.locked) {
            unlockButton.FindChild("PriceText").GetComponent<UILabel>().text = " " + Utility.FormatLargeNumber(carModel.unlockPrice);
            
            // The coins icon shows only for coin prices and the gems icon only for gem prices.
            unlockButton.FindChild("CoinsIcon").SetActive(carModel.unlockCurrency == InventoryItemCurrency.Coins);
            unlockButton.FindChild("GemsIcon").SetActive(carModel.unlockCurrency == InventoryItemCurrency.Gems);
        }
    }

	private CarItem GetSelectedCarItem() {
		return GetSelectedItem().GetComponent<CarItem>();
	}
	
	protected override void HandleClick(string buttonName) {
		if (buttonName == "ChangeColorButton") {
			GetSelectedCarItem().SelectNextMaterial();
		}
		else if (buttonName.StartsWith("ColorButton")) {
			// The material index follows the prefix, so ColorButton_2 selects material 2. A name
			// without a number after the underscore makes int.Parse throw.
			int colorIndex = int.Parse(buttonName.Substring("ColorButton_".Length));
			GetSelectedCarItem().SetMaterial(colorIndex);
			UpdateColorButtons();
		}
        else if (buttonName == unlockButton.name) {
            var carModel = TASingleton<CarModelManager>.Instance.FindModelByName(GetSelectedCarItem().name);
            // After a successful purchase, the car's model definition is unlocked in place and the
            // button and icon state is redrawn.
            if (TryToUnlock(carModel.unlockPrice, carModel.unlockCurrency)) {
                Analytics.PurchasedCar(carModel.name);
                carModel.locked = false;
                UpdateAvailability();
            }
        }
	}
	
	void UpdateColorButtons() {
		 
        Color[] colors = GetSelectedCarItem().colors;
		
		int selectedMatInd = GetSelectedCarItem().GetSelectedMaterialIndex(); 

		for (int i=0; i<colorButtons.Length; i++) {
			// Buttons show only when the car has more than one color, one per color up to the
			// button count, each tinted with its color. With 3 colors and 6 buttons, buttons 0 to
			// 2 show and 3 to 5 hide.
			if (i<colors.Length && colors.Length>1) {
				colorButtons[i].SetActive(true);

                UISprite sprite = colorButtons[i].FindChild("bg").GetComponent<UISprite>();
                sprite.color = colors[i];
			}
			else {
				colorButtons[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Centers buttons in rows of four, 120 units apart. With 6 colors, index 5 is in row 1, column
	/// 1, and its row holds 2 buttons, so x = 60 + 120 - 240/2 = 60.
	/// </summary>
	void RepositionColorButton(int colorIndex, int maxColors) {
		int row = colorIndex / 4;
		int col = colorIndex % 4;
		
		//How many rows are there?
		int numRows = maxColors / 4 + 1;
		bool lastRow = row == numRows - 1;
		
		//How many itens are there
		int numItensOnRow = lastRow ? maxColors % 4 : 4;
		
		//Width used by the group
		int widthUsed = 120 * numItensOnRow;
		
		int x = 60 + col * 120;
		x = x - widthUsed / 2;
		
		Vector3 pos = colorButtons[colorIndex].transform.position;
		pos.Set(x, colorButtons[colorIndex].transform.position.y, colorButtons[colorIndex].transform.position.z);
	}
	
	protected override void ApplyChanges() {
		CarItem carItem = GetSelectedCarItem();
        CarModelDef carModelDef = TASingleton<CarModelManager>.Instance.FindModelByName(GetSelectedCarItem().name);

        // A locked car is never saved as the selection. Settings and profile are still saved and
        // the remembered visit is cleared.
        if(! carModelDef.locked){
            var newCarModel = GetSelectedCarItem().name;
            var newCarMaterial = GetSelectedCarItem().GetSelectedMaterial().name;
            // Analytics records a selection only when the model or material differs from the saved
            // settings.
            var carWasChanged = (newCarModel != TASingleton<GameSettings>.Instance.CarModel)
                                || (newCarMaterial != TASingleton<GameSettings>.Instance.CarMaterial);

            if (carWasChanged) {
                Analytics.SelectedCar(newCarModel, newCarMaterial);
            }

		    TASingleton<GameSettings>.Instance.CarModel = newCarModel;
		    TASingleton<GameSettings>.Instance.CarMaterial = newCarMaterial;
        }

		TASingleton<GameSettings>.Instance.Save();
		TASingleton<PlayerController>.Instance.SaveMyProfile();
		
		TASingleton<CarModelManager>.Instance.lastVisitedModel = null;
		TASingleton<CarModelManager>.Instance.lastVisitedMaterial = null;
	}

	/// <summary>
	/// Both cameras stay off while a dialog is open and come back on after it closes.
	/// </summary>
	protected override void BeforeDialogShowing(GUIDialog dlg) {
		camera3D.enabled = false;
		topmostCamera.enabled = false;
	}
	
	protected override void AfterDialogClosing(GUIDialog dlg) {
		camera3D.enabled = true;
		topmostCamera.enabled = true;
	}
	
	protected override void BeforeGoingToStore() {
		TASingleton<CarModelManager>.Instance.lastVisitedModel = GetSelectedItem().name;
		TASingleton<CarModelManager>.Instance.lastVisitedMaterial = GetSelectedCarItem().GetSelectedMaterial().name;
	}
}
