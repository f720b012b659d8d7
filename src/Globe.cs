/*
 * Drives a globe through a small state machine: it spins freely, holds still, turns toward a map
 * point and keeps easing onto it while a label shows, or fades out and then disables itself.
 * Container1 carries the latitude tilt and the nested Container2 the longitude turn, so together
 * they bring the point into view. Awake must find these children before any public call.
 * ShowLocation eases in over frames through Update, while ShowLocationImmediate snaps into place
 * and shows the label at once.
 */
using UnityEngine;

public class Globe : MonoBehaviour {

	private enum GlobeState { FREEZE, FREE_ROTATE, ROTATE_TO_LOCATION, SHOWING_LOCATION, FADING_OUT };
	
	/// <summary>
	/// Tolerance for each axis, so a gap of 4.9 degrees on both axes counts as arrived.
	/// </summary>
	private const float EPSILON_ANGLE = 5.0f; // Degrees
	
	public float defaultRotationAnglePerSecond = 90.0f;
	public float rotationToLocationSpeed = 5.0f;
	
	private GlobeState state;
	
	private MapPoint location;
	
	private GameObject container1;
	private GameObject container2;
	private GameObject model;
	private GameObject locationDisplay;

	// Use this for initialization
	void Awake () {
		container1 = gameObject.FindChild ("Container1");
		container2 = container1.FindChild ("Container2");
		model = container2.FindChild ("GlobeModel");
		locationDisplay = gameObject.FindChild ("LocationDisplay");
		state = GlobeState.FREE_ROTATE;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	public void FreeRotate() {
		HideLocationText();
		state = GlobeState.FREE_ROTATE;
	}
	
	public void Freeze() {
		HideLocationText();
		state = GlobeState.FREEZE;
	}
	
	public void ShowLocation(MapPoint location) {
		HideLocationText();
		state = GlobeState.ROTATE_TO_LOCATION;
		// Stores its own copy built from the fields, and UpdateLocationText writes its text into
		// this copy.
		this.location = new MapPoint(location.alat, location.alon, location.displayText);
	}
	
	public void ShowLocationImmediate(MapPoint location) {

		// Latitude goes on the outer container as a negated x tilt and longitude on the inner one
		// as a y turn, the same targets UpdateRotationToLocation eases toward.
		container1.transform.localRotation = Quaternion.Euler(-location.latf, 0, 0);
		container2.transform.localRotation = Quaternion.Euler(0, location.lonf, 0);
		
		this.location = new MapPoint(location.alat, location.alon, location.displayText);
		
		state = GlobeState.SHOWING_LOCATION;
		ShowLocationText();
	}
	
	public void FadeOut() {
		state = GlobeState.FADING_OUT;
		// With the collider off, the globe stops taking collisions and raycasts while it fades.
		if(model.collider != null) {
			model.collider.enabled = false;
		}
		model.animation.Play();

		locationDisplay.FindChild ("LocationIndicator").GetComponent<TweenAlpha>().enabled = true;
		locationDisplay.FindChild ("LocationLabel").GetComponent<TweenAlpha>().enabled = true;
		
		// Invoke finds Deactivate by its string name, so renaming that method stops the object
		// being disabled after 3 seconds.
		Invoke("Deactivate", 3.0f);
	}
	
	private void UpdateRotationToLocation() {
		// Slerp with t = speed × deltaTime covers a fixed share of the remaining gap each frame,
		// so the turn slows as it nears the target; at speed 5 and 60 fps each frame closes about
		// 8 percent.
		container1.transform.localRotation = Quaternion.Slerp (container1.transform.localRotation, Quaternion.Euler(-location.latf, 0, 0), rotationToLocationSpeed * Time.deltaTime);
		container2.transform.localRotation = Quaternion.Slerp (container2.transform.localRotation, Quaternion.Euler(0, location.lonf, 0), rotationToLocationSpeed * Time.deltaTime);
	}
	
	// Update is called once per frame
	void Update () {
		
		switch(state) {
		case GlobeState.FREEZE:
			break;
		case GlobeState.FREE_ROTATE:
			container1.transform.Rotate(Vector3.up, defaultRotationAnglePerSecond * Time.deltaTime);
			break;
		case GlobeState.ROTATE_TO_LOCATION:
			
			// This tests the rotation left by earlier frames. Once within tolerance, the label
			// shows and easing continues in SHOWING_LOCATION to close the last few degrees.
			if(FinishedRotatingToLocation()) {
				ShowLocationText();
				state = GlobeState.SHOWING_LOCATION;
			}
			UpdateRotationToLocation();
			
			break;
		case GlobeState.SHOWING_LOCATION:
			UpdateRotationToLocation();
			break;
		case GlobeState.FADING_OUT:
			break;
		}

	}
	
	private bool FinishedRotatingToLocation() {
		// Euler angles come back in 0..360, so the shortest signed angle difference is used,
		// which treats a result near 360 the same as one near 0.
		bool xreached = Mathf.Abs(Mathf.DeltaAngle(container1.transform.localRotation.eulerAngles.x, -location.latf)) < EPSILON_ANGLE;
		bool yreached = Mathf.Abs(Mathf.DeltaAngle(container2.transform.localRotation.eulerAngles.y, location.lonf)) < EPSILON_ANGLE;
		return xreached && yreached;
	}
	
	public bool IsLocationSet() {
		// Returns true both while turning and after arrival.
		return state == GlobeState.ROTATE_TO_LOCATION || state == GlobeState.SHOWING_LOCATION;
	}
	
	public bool IsFadingOut() {
		return state == GlobeState.FADING_OUT;
	}
	
	private void DeactivateLabel() {
		locationDisplay.SetActive(false);
	}
	
	private void Deactivate() {
		gameObject.SetActive(false);
	}
	
	private void HideLocationText() {
		locationDisplay.gameObject.SetActive(false);
	}
	
	private void ShowLocationText() {
		locationDisplay.gameObject.SetActive(true);
		if(location.displayText != null) {
			UpdateLocationText(location.displayText);
		}
	}
	
	public void UpdateLocationText(string locationText) {
		// Only replaces text once a location is set; null text shows a placeholder until the
		// real text arrives.
		if(location.Initialized) {
			location.displayText = locationText;
			locationDisplay.FindChild("LocationLabel").GetComponent<UILabel>().text = locationText != null ? locationText : "Retrieving local info...";
		}
	}
	
	public string GetLocationText() {
		return location.displayText;
	}
}
