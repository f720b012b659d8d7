/*
 * Forwards a click to the OnGiftClick callback, passing itself, when a callback is set.
 */
using UnityEngine;

public class GiftButton : MonoBehaviour {

	public PUObject pu;
	
	public System.Action<GiftButton> OnGiftClick;
	
	void OnClick() {
		if (OnGiftClick != null) {
			OnGiftClick(this);
		}
	}
}
