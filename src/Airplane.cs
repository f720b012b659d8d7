/*
 * Flies a bomber toward the player's car, drops its bombs once close enough, then climbs away and
 * returns itself to the pool. SetArmed is a coroutine that, after an optional delay, sets the
 * target, the bomb count and a random throwing distance. Until targetObject is set, Update does
 * nothing. Update steers toward the target while throwing and switches to an escape path once no
 * throws remain. DoThrow takes bombs from the pool, aims them at the car and records them, so
 * HasLiveAirbombs can report whether any still threaten it.
 */
using UnityEngine;
using System.Collections;
  
using System.Collections.Generic;

public class Airplane : MonoBehaviour, IGameObjectLifecycleListener {
	
	public float rotationSpeed; 	
	public float speed;

	public float maxHeight;
	public GameObject targetObject;
	public GameObject airBombPrefab;
	public float minBombSpeed;
	public float maxBombSpeed;	

	// Supports model-switching.
	public GameObject[] supportedModels;
	
	// NOTE: "model" points to the transform of the "Model" child object
	private Transform model;
	private bool isEscaping;
	private Vector3 nextPoint;
	private float timeFromLastThrow;
	private float throwingInterval = 0.5f;
	private int remainingThrows;
	private int bombCount;
	private float minThrowingDistance;
	private float maxThrowingDistance;
	private float throwingDistance;
	
	private GameObject leftWing;
	private GameObject rightWing;
	
	private List<AirBomb> releasedBombs = new List<AirBomb>();
	
	private float earliestHitTime;
	
	// Use this for initialization
	void Awake () {
		model = GameObjectExtensionMethods.FindChild(gameObject, "Model").transform;
		leftWing = model.FindChild("LeftWing").gameObject;
		rightWing = model.FindChild("RightWing").gameObject;
	}

	/// <summary>
	/// Disable all "supported" models, and activate the one we've randomly chosen.
	/// </summary>
	private void ActivateRandomModel() {
				// Pick an airplane to show...
				GameObject chosenModel = Utility.RandomItem (supportedModels);
				
				// ...and only activate that one!
				foreach (GameObject model in supportedModels) {
						model.SetActive (model == chosenModel);
				}
	}

	public IEnumerator SetArmed(GameObject target, float minThrowingDistance, 
				  				float maxThrowingDistance, int bombCount, float delayBeforeArming) {
		// This uses the position from before the delay: the time to close to maxThrowingDistance
		// plus the minimum bomb flight time. For example, 500 units away with maxThrowingDistance
		// 100, speed 40 and a 2 s minimum gives now + 10 + 2.
		earliestHitTime = Time.time +
				(Vector3.Distance(transform.position, target.transform.position) - maxThrowingDistance) / speed +
				TASingleton<LevelManager>.Instance.GetAirBombMinDurationInAir();
		
		if (delayBeforeArming > 0) {
			yield return new WaitForSeconds(delayBeforeArming);
		}
		
		targetObject = target;
		
		this.bombCount = bombCount;
		remainingThrows = bombCount;
		
		this.minThrowingDistance = minThrowingDistance;
		this.maxThrowingDistance = maxThrowingDistance;
		
		// This is the float overload, so the distance can be any value between minThrowingDistance
		// and maxThrowingDistance + 1, not only whole numbers.
		throwingDistance = Random.Range(minThrowingDistance, maxThrowingDistance + 1);
	}
	
	private void DoThrow(Vector3 location, bool forceMaxSpeed) {	
		GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();

		GameObject airBombObject = GameServerProxy.getPoolManager().GetGameObject(airBombPrefab.name, transform.position);
		AirBomb airBomb = airBombObject.GetComponent<AirBomb>(); 
		airBomb.target = car;
		airBomb.transform.position = location;
		
		float distance = Vector3.Distance(location, car.transform.position);
		float minDurationInAir = TASingleton<LevelManager>.Instance.GetAirBombMinDurationInAir();
		float maxDurationInAir = TASingleton<LevelManager>.Instance.GetAirBombMaxDurationInAir();
		// The last bomb always uses the minimum flight time, which makes it the fastest.
		float timeInAir = forceMaxSpeed?minDurationInAir:Utility.RandomNumber(minDurationInAir, maxDurationInAir);
		
		airBomb.speed = distance / timeInAir; 
		airBomb.SetArmed();
	
		remainingThrows--;
		timeFromLastThrow = Time.time;
		airBomb.ReleasingAirplane = this;
		
		releasedBombs.Add (airBomb);
	}
	
	public bool IsBeforeAttack() {
		return !isEscaping;
	}

	public bool HasLiveAirbombs() {
		// Until escape begins, the airplane counts as still threatening whether or not it has
		// released bombs. After that, only bombs that are alive and still credited to this
		// airplane count.
		if (IsBeforeAttack()) {
			return true;
		}
		
		foreach (AirBomb bomb in releasedBombs) {
			if (bomb != null && 
				bomb.IsAlive &&
				bomb.ReleasingAirplane == this) {
					return true;
			}
		}
		
		return false;
	}
	
	public float GetEarliestHitTime() {
		return earliestHitTime;
	}
	
	void Update () {
		if (targetObject == null) {
			return;
		}
		
		float time = Time.time;
		// Throw bombs
		if(!isEscaping)
		{
			float distanceToTargetPoint = Vector3.Distance(transform.position, nextPoint);
			
			GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
	
			float distanceToCar = Vector3.Distance(car.transform.position, 
												   gameObject.transform.position);
			
			// This compares distance to the car, not elapsed time. Throws start once the car is
			// within throwingDistance and continue on the following frames.
			bool okTimeSinceLast = distanceToCar < throwingDistance;
			bool shouldThrow = remainingThrows > 0 && okTimeSinceLast;
			if(shouldThrow) {
				// Each DoThrow decrements remainingThrows. With 3 bombs, one frame drops two from
				// the wings (3 to 1) and the next frame drops the last one from a random wing.
				if(remainingThrows > 1) {
					DoThrow(rightWing.transform.position, false);
					DoThrow(leftWing.transform.position, false);
				}
				else {
					DoThrow(Utility.RandomBool()?leftWing.transform.position:rightWing.transform.position, true);				
				}
			}
			
			if(remainingThrows == 0) {
				// The escape target is 1000 units along the direction to the car, raised by the
				// current height. Escape mode then lifts it toward y 2000 each frame until the
				// plane passes y 1000 and is returned to the pool.
				nextPoint = transform.position + (car.transform.position - transform.position).normalized * 1000 + new Vector3(0, transform.position.y, 0);
				isEscaping = true;
			}
			else {
				nextPoint = targetObject.transform.position;
			}
		}
		else {
			if(transform.position.y > 1000)
				KillMe();
			else
				nextPoint = Vector3.MoveTowards(nextPoint, new Vector3(nextPoint.x, 2000, nextPoint.z), Time.deltaTime * speed);
		}

		transform.position = Vector3.MoveTowards(transform.position, nextPoint, Time.deltaTime * speed);
		
		// maxHeight acts as a floor: the plane is never left below it.
		if (transform.position.y < maxHeight) {
			transform.position = new Vector3(transform.position.x, maxHeight, transform.position.z);
		}

		Vector3 moveVector = nextPoint - transform.position;
		Quaternion rotation = 
			moveVector.magnitude == 0 ? Quaternion.identity : Quaternion.LookRotation(moveVector);
		
		transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * rotationSpeed);
	}
	
	private void KillMe() {
		GameServerProxy.getPoolManager().returnGameObject(gameObject);
	}
	
	void OnEnable () {
		GameManager.On_GameStop += On_GameStop;
	}
	
	void OnDisable () {
		GetComponent<AudioSource>().Stop();
		GameManager.On_GameStop -= On_GameStop;
	}
	
	void OnDestroy () {
		GameManager.On_GameStop -= On_GameStop;
	}
	
	public void On_GameStop() {
		KillMe();
	}
	
	public void OnResetGameObject () {
	    targetObject = null;
		isEscaping = false;
		
		releasedBombs.Clear();

		ActivateRandomModel();
		
		nextPoint = new Vector3(0, 0, 0);
		model.localRotation = Quaternion.identity;
		earliestHitTime = 0;
		
		GetComponent<AudioSource>().Play();
	}
	
	public void OnPrepareGameObject () {	
	}
	
	public void OnReturnGameObject () {
	}
}
