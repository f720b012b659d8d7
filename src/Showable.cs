/*
 * Slides a UI object between shown and hidden positions. ShowTo and HideTo set the target and
 * speed and activate the object. Update then moves it each frame until it arrives, and deactivates
 * it if it was hidden.
 */
using UnityEngine;

public class Showable : MonoBehaviour
{

	int guiLayer;
	Vector3 targetLocation;
	bool isShowing;
	bool isMoving;
	bool isRendered;
	float speed;
	public bool available;

	void Start ()
	{
		guiLayer = LayerMask.NameToLayer("GUI");
	}

	void Update() {
		if (isMoving) {
			if (transform.localPosition == targetLocation) {
				isMoving = false;
				SetRendered(isShowing);
			} else {
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetLocation, Time.deltaTime*speed);
			}
		}
	}

	public bool IsShowing() {
		return isShowing;
	}

	public void SetShowing(bool isShowing) {
		this.isShowing = isShowing;
	}

	public void ShowTo(Vector3 targetLocation) {
		isShowing = true;
		MoveTo(targetLocation);
	}
	
	public void HideTo(Vector3 targetLocation) {
		isShowing = false;
		MoveTo(targetLocation);
	}
	
	private void MoveTo(Vector3 targetLocation) {
		this.targetLocation = targetLocation;
		this.isMoving = true;
		// Speed is distance divided by 0.2, so each move takes about 0.2 seconds; a 100-unit move
		// runs at 500 units per second.
		this.speed = Vector3.Distance(transform.localPosition, targetLocation) / 0.2f;
		SetRendered(true);
	}

	private void SetRendered(bool rendered) {
		if (isRendered != rendered) {
			isRendered = rendered;
			gameObject.SetActive(rendered);
		}
	}

	public bool IsMoving() {
		return isMoving;
	}
}
