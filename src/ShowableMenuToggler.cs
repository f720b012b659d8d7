/*
 * Opens and closes a menu of Showable items. ToggleMenu flips a flag and either lays the items out
 * in a row or sends them all one unit forward of this object. AcceptInput returns false while any
 * item is still moving.
 */
using UnityEngine;

public class ShowableMenuToggler : MonoBehaviour {

	public Showable[] items;
	public float xdelta = 0.0f;
	public float ydelta = 0.0f;
	bool isShowing;

	void Start() {
	}

	void Update() {
	}

	void HideAll() {
		foreach (Showable item in items) {
			HideItem(item);
		}
	}
	
	void HideItem(Showable item) {
		item.HideTo(transform.localPosition + Vector3.forward);
	}

	public void Reset()
	{
		if(gameObject.activeSelf)
		{
			isShowing = false;
			HideAll();
		}
		else
		{
			isShowing = true;
			ShowAll();
		}
	}

	public void ToggleMenu()
	{
		isShowing = !isShowing;
		if(isShowing)
		{
			ShowAll();
		}
		else
		{
			HideAll();
		}
	}

	public void ShowAll() {
		int numItems = items.Length - 1;
		float yOffset = 0.0f;
		
		// Spacing scales with the screen aspect. At 1600x800, resolutionAspect is 1600, so with 4
		// items xdelta is 1840/4 = 460 and the first item sits at x 276.
		float resolutionAspect = 800f / Screen.height * Screen.width;
		this.xdelta = (resolutionAspect*1.15f)/ (numItems+1);
		
		float xOffset = this.xdelta * 0.6f;
		bool disabledFound = false;
		
		foreach (Showable item in this.items) {
			if (item.name != "WeaponPanel1")
			{
				item.ShowTo (transform.localPosition + Vector3.up * yOffset + Vector3.right * xOffset + Vector3.forward);
				xOffset += xdelta;
				yOffset += this.ydelta;
			}
			// An unavailable item is shown and then hidden again. The first such item that is not
			// WeaponPanel1 sizes the weapons shade to the x offset reached so far.
			if (!item.available)
			{
				if (item.name != "WeaponPanel1")
				{
					if (!disabledFound)
					{
						TASingleton<GUIProxy>.Instance.weaponsShade.transform.localScale = new Vector3(xOffset+60f,66f,1f);
						disabledFound = true;
					}
				}
				else
				{
					TASingleton<GUIProxy>.Instance.weaponsShade.SetActive(false);
				}
				this.HideItem(item);
			}
		}
	}

	public bool AcceptInput() {
		foreach (Showable item in this.items) {
			if (item.IsMoving()) {
				return false;
			}
		}
		return true;
	}

}
