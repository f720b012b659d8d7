/*
 * Drives the look of one selectable slot. Awake caches its named children, and SetSelected,
 * UpdateCount and copyFrom each store state and then call UpdateUI to redraw the slot. The display
 * name comes from itemName, or from the available sprite's name when itemName is empty.
 */
using System;

using UnityEngine;

public class Selectable : MonoBehaviour {
	
	/// <summary>
	/// Trailing marker cut from a sprite name to get the item name, so a sprite named "bomb_box"
	/// gives "bomb".
	/// </summary>
	private const string SPRITE_SUFFIX = "_box";
	
	public string itemName;
	public bool indicateSelection;
	
	private int count;
	
	private GameObject selectedBG;
	private GameObject availableBG;
	private GameObject unavailableBG;
	
	private GameObject availableSprite;
	private GameObject unavailableSprite;
	
	private GameObject countBG;
	private GameObject countBG0;
	private UILabel countLabel;
	
	private bool isSelected;
	
	private bool isCountDisplayed;
	
	private static readonly Vector2 UNAVAILABLE_COUNT_EFFECT_DISTANCE = new Vector2(2,2);
	private static readonly Vector2 AVAILABLE_COUNT_EFFECT_DISTANCE = new Vector2(1,1);
	
	
	/// <summary>
	/// Every child must exist under exactly these names; if one is missing, FindChild returns null
	/// and this method fails.
	/// </summary>
	void Awake() {
		availableSprite = transform.FindChild("AvailableSprite").gameObject;
		unavailableSprite = transform.FindChild("UnavailableSprite").gameObject;
		selectedBG = transform.FindChild("SelectedBG").gameObject;
		availableBG = transform.FindChild("AvailableBG").gameObject;
		unavailableBG = transform.FindChild("UnavailableBG").gameObject;
		countBG = transform.FindChild("CountBG").gameObject;
		countBG0 = transform.FindChild("CountBG0").gameObject;
		countLabel = transform.FindChild("CountLabel").GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Only UpdateUI reads this flag, so a new value shows at the next SetSelected, UpdateCount or
	/// copyFrom call.
	/// </summary>
	public bool IsCountDisplayed {
		get {
			return this.isCountDisplayed;
		}
		set {
			this.isCountDisplayed = value;
		}
	}
	
	public string GetItemName() {
		return (itemName != null && itemName.Length > 0) ? itemName : ExtractNameFromSprite();
	}
	
	private string ExtractNameFromSprite() {
		if (availableSprite == null) {
			return null;
		}
		string spriteName = availableSprite.GetComponent<UISprite>().spriteName;
		// LastIndexOf finds the last match, so "a_box_box" becomes "a_box"; a name without the
		// suffix is returned whole.
		int iSuffix = spriteName.LastIndexOf(Selectable.SPRITE_SUFFIX);
		return iSuffix >= 0 ? spriteName.Substring(0, iSuffix) : spriteName;
	}
	
	public bool IsSelected() {
		return isSelected;
	}
	
	public void SetSelected(bool selected) {
		this.isSelected = selected;
		UpdateUI();
	}
	
	public void UpdateCount(int count) {
		this.count = count;
		UpdateUI();
	}
	
	protected virtual void UpdateUI() {
		// A count of zero or less counts as unavailable: a count of 0 shows countBG0 and hides
		// countBG.
		bool available = count > 0;
		if (isCountDisplayed) {
			countLabel.gameObject.SetActive(true);
			countLabel.text = count.ToString();
		} else {
			countLabel.gameObject.SetActive(false);
		}
		
		
		availableBG.GetComponent<UISprite>().color = isSelected ? Color.red : Color.white;
		
		countBG.SetActive(available);
		countBG0.SetActive(!available);
	}
	
	/// <summary>
	/// Copies the count, the selection and both sprite names, but not itemName or the count display
	/// flag, then redraws.
	/// </summary>
	protected void copyFrom(Selectable other) {
		count = other.count;
		isSelected = other.isSelected;
		this.availableSprite.GetComponent<UISprite>().spriteName = other.availableSprite.GetComponent<UISprite>().spriteName;
		this.unavailableSprite.GetComponent<UISprite>().spriteName = other.unavailableSprite.GetComponent<UISprite>().spriteName;
		UpdateUI();
	}
	
}
