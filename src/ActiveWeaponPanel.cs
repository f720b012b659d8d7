/*
 * Marks one weapon entry in this object's menu list as selected by matching its item name, and
 * mirrors that entry onto the panel itself.
 */
using System;
using UnityEngine;

public class ActiveWeaponPanel : Selectable {

	private Selectable selectedItem;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetSelectedWeapon(String weaponName)
	{
		foreach (Showable s in GetComponent<ShowableMenuToggler>().items) {
			Selectable i = s.GetComponent<Selectable>();
			if (i.GetItemName() == weaponName) {
				i.SetSelected(true);
				selectedItem = i;
			} else {
				i.SetSelected(false);
			}
		}
		
		// The copy happens only while the panel is active; if no name matched, selectedItem keeps
		// the previous pick.
		if (gameObject.activeSelf) {
			copyFrom(selectedItem);
		}
	}
}
