/*
 * Moves this object to follow touches, swipes and drags by casting each screen point onto the z =
 * -20 plane, whose normal faces -Vector3.forward. Touch and swipe starts jump straight to the hit
 * point. Swipe and drag moves only set a target that Update approaches. Drags reuse the swipe
 * handlers, so both gestures behave alike. A swipe end sets the flag that stops the repeating
 * trail spawner.
 */
using UnityEngine;
using System.Collections;

public class SwipeHelper : MonoBehaviour {

	private bool stopFingerTrail = false;
	public GameObject pfFingerTrail;
	private Vector3 swipeLocation;
	private bool ignoreEvent = false;
	private Plane tilesPlane;

	void Start () {
		tilesPlane = new Plane(-Vector3.forward, new Vector3(0, 0, -20));
	}
	
	void Update () {
		// Moves at most 50 world units per frame toward the target, so short moves finish in one
		// frame.
		transform.position = Vector3.MoveTowards(transform.position, swipeLocation, 50);
	}

	//-------------------------------------------------------------------------
	//Subscribe gesture event
	void OnEnable(){
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_Swipe += On_Swipe;
		EasyTouch.On_SwipeStart += On_SwipeStart;
		EasyTouch.On_SwipeEnd += On_SwipeEnd;
		
		EasyTouch.On_Drag += On_Swipe;
		EasyTouch.On_DragStart += On_SwipeStart;
		EasyTouch.On_DragEnd += On_SwipeEnd;
	}

	void OnDisable(){
		EasyTouch.On_TouchStart -= On_TouchStart;		
		EasyTouch.On_Swipe -= On_Swipe;
		EasyTouch.On_SwipeStart -= On_SwipeStart;
		EasyTouch.On_SwipeEnd -= On_SwipeEnd;
		
		EasyTouch.On_Drag -= On_Swipe;
		EasyTouch.On_DragStart -= On_SwipeStart;
		EasyTouch.On_DragEnd -= On_SwipeEnd;
	}

	/// <summary>
	/// Repeats the unsubscription. Removing a handler that is not subscribed does nothing.
	/// </summary>
	void OnDestroy(){
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_Swipe -= On_Swipe;
		EasyTouch.On_SwipeStart -= On_SwipeStart;
		EasyTouch.On_SwipeEnd -= On_SwipeEnd;

		EasyTouch.On_Drag -= On_Swipe;
		EasyTouch.On_DragStart -= On_SwipeStart;
		EasyTouch.On_DragEnd -= On_SwipeEnd;
	}

	void CheckGUI(Gesture gesture){
	}

	void SetNewLocation(Vector2 screenPos, bool animate) {
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		float enter;
		
		// Rays parallel to the plane or hitting behind the camera miss, and the old target stays.
		if (tilesPlane.Raycast(ray, out enter)) {
			Vector3 location = ray.GetPoint(enter);
			if (!animate) {
				transform.position = location;
			}
			swipeLocation = location;
		}
	}

	void On_TouchStart(Gesture gesture){
		if(!ignoreEvent){
			SetNewLocation(gesture.position, false);
		}
	}
	
	void On_SwipeStart(Gesture gesture){
		if(!ignoreEvent){
			stopFingerTrail = false;
			SetNewLocation(gesture.position, false);
		}
	}
	
	void On_Swipe(Gesture gesture){
		if(!ignoreEvent) {
			SetNewLocation(gesture.position, true);
		}
	}
	
	void On_SwipeEnd(Gesture gesture){
		if(!ignoreEvent){
			stopFingerTrail = true;
		}
	}

	/// <summary>
	/// Spawns one trail at loc and waits. Unless a swipe end has set stopFingerTrail, it then
	/// restarts at the current target.
	/// </summary>
	private IEnumerator SpawnTrail(float waitTime, Vector3 loc) {
		Utility.NewInstance(pfFingerTrail, loc);
		yield return new WaitForSeconds(waitTime);
		if (!stopFingerTrail) {
			StartCoroutine(SpawnTrail(waitTime, swipeLocation));
		}
	}
}
