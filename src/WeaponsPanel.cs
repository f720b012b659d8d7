/*
 * Slides the panel out by playing its TweenPosition forward and back in by playing it in reverse.
 * It tracks the shown state, so repeated calls do nothing, and it starts shown.
 */
using UnityEngine;

public class WeaponsPanel : MonoBehaviour {

	private bool isShown;

	void Awake() {
		isShown = true;
	}

	void Start() {
}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Show() {		
		if (!isShown) {
			isShown = true;
			
			TweenPosition tweenPosition = GetComponent<TweenPosition>();
			tweenPosition.Play(false);
		}
	}
	
	public void Hide() {
		if (isShown) {
			isShown = false;
			
			UIAnchor[] anchors = gameObject.GetComponentsInChildren<UIAnchor>();
			foreach (UIAnchor anchor in anchors) {
				// Child anchors are disabled so they stop positioning the panel while it tweens
				// away, and Show leaves them disabled.
				anchor.enabled = false;
			}
			
			TweenPosition tweenPosition = GetComponent<TweenPosition>();
			tweenPosition.Play(true);
		}
	}
	
	public void Toggle() {
		if (isShown) {
			Hide();
		} else {
			Show();
		}
	}
}
