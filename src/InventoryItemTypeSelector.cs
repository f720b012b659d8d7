using UnityEngine;

public class InventoryItemTypeSelector : MonoBehaviour {
	// which inventory category this selector shows
	public InventoryItemType inventoryItemType;
	
	public void UpdateUI(bool selected)
	{
		// The background shows only on unselected tabs.
		gameObject.FindChild("Background").SetActive(!selected);
	}
}
