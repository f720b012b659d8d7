/*
 * Links a car's model object to the Moveable three parents up, and explodes that car when it
 * collides with an object tagged main_car_model. Two sets track the cars that block this car and
 * the cars it blocks. A paused car resumes driving once every blocking car has been removed or
 * become inactive. OnEnable clears both sets so a reused car starts with no blocking state.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralCarModel : MonoBehaviour {
	
	private Moveable moveable;
	private GameObject renderedObject;
	
	private HashSet<GameObject> carsThatStopMe = new HashSet<GameObject>();
	private HashSet<GameObject> carsThatIStop = new HashSet<GameObject>();


	void Awake () {
		moveable = transform.parent.parent.parent.gameObject.GetComponent<Moveable>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public Moveable GetMoveable() {
		return moveable;
	}
	
	void OnCollisionExit(Collision collision) {
	}
	
	private void StoppingCarDestroyed(GameObject stoppingCar) {
		if (carsThatStopMe.Contains(stoppingCar)) {
			carsThatStopMe.Remove(stoppingCar);
				
			if (carsThatStopMe.Count <= 0 && moveable.IsInPause()) {
				moveable.ResumeDriving();
			}
		}
	}
	
	private bool ShouldIStop(GameObject other) {
		Moveable otherMoveable = other.GetComponent<GeneralCarModel>().GetMoveable();
		if (!otherMoveable.IsMoving()) {
			return false;
		}
		
		// The car that started later yields: a greater start time gives a positive comparison and
		// returns true. Equal start times fall back to comparing names, so two cars with different
		// names do not both stop.
		int comparisonResult = moveable.GetStartTime().CompareTo(otherMoveable.GetStartTime());
		if (comparisonResult == 0) {
			comparisonResult = this.name.CompareTo(other.name);
		}
		
		return comparisonResult > 0;
	}

	private void CheckIfCanResume() {
		if (moveable != null && 
			moveable.IsInPause()) {
			
			HashSet<GameObject> blockingCarsToRemove = null;
			foreach (GameObject blockingCar in carsThatStopMe) {
				if (!blockingCar.activeInHierarchy) {
					if (blockingCarsToRemove == null) {
						blockingCarsToRemove = new HashSet<GameObject>();	
					}

					blockingCarsToRemove.Add(blockingCar);
				}
			}

			if (blockingCarsToRemove != null) {
				carsThatStopMe.RemoveWhere(car => blockingCarsToRemove.Contains(car));
			}
			
			if (carsThatStopMe.Count <= 0) {
				moveable.ResumeDriving();
			}
			else {
				// While any active car still blocks this one, the check repeats every half second.
				Invoke("CheckIfCanResume", 0.5f);
			}
		}
	}

	void OnCollisionEnter(Collision collision) {
		if (moveable.IsDead()) {
			return;
		}
		
		if(collision.gameObject.tag == "main_car_model")
		{
			Vector3 pointOfImpact = collision.contacts[0].point;
			moveable.Explode(true, pointOfImpact, true);
		}
	}
	
	void OnEnable() {
		carsThatStopMe.Clear();
		carsThatIStop.Clear();		
	}
	
	void OnDisable_() {
		foreach (GameObject carThatIStop in carsThatIStop) {
			carThatIStop.GetComponent<GeneralCarModel>().StoppingCarDestroyed(this.gameObject);
		}	
		
		carsThatIStop.Clear();
		carsThatStopMe.Clear();
	}
	
	private GameObject findFirstRenderedChild(GameObject parentObj) {
		if (parentObj.renderer != null) {
			return parentObj;
		}

		int childrenCount = parentObj.transform.GetChildCount();

		GameObject renderedChild = null;
		bool forceTyplessPlayerVisible = false;
		
		for (int ii = 0; ii < childrenCount; ++ii) {
			GameObject childObj = parentObj.transform.GetChild(ii).gameObject;
			
			// This is a depth-first search: the first child subtree that contains a renderer wins,
			// and null means none was found.
			renderedChild = findFirstRenderedChild(childObj);

			if (renderedChild != null) {
				return renderedChild;
			}
		}
		
	  return null;
	}
	
	private struct wheelInfo {
		public GameObject wheelGO;
		public bool isFront;
	}
}
