/*
 * Shrinks an item as it moves away from its anchor and requires a display name. CarItem calls
 * UpdateItem from its Update.
 */
using UnityEngine;

public abstract class SelectableItem : MonoBehaviour {
	public SelectionAnchor anchor;
	
	protected void UpdateItem() {
		//Scale to address distance
		float distance = Vector3.Distance(transform.position, anchor.transform.position);
		
		// Scale falls linearly from 1 at the anchor to 0 at 2.5 units and is clamped at 0.001, so
		// at 1 unit it is 0.6.
		float scale = Mathf.Max(0.001f, (2.5f - distance)/2.5f);
		
		transform.localScale = Vector3.one * scale;
	}

    public abstract string GetDisplayName();
}
