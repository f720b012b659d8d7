/*
 * Controls an enemy who throws pooled ThrownObjects at a target, hides behind cover, gets up to
 * throw and runs away. A throw can start in two ways. DoThrow or SetReadyToThrow schedules a
 * single throw with Invoke. StartAttackLoop starts a coroutine that keeps throwing and then either
 * hides or pauses. Each release hands the held object to ThrownObject.GetThrown and drops the
 * reference, so a new one is fetched from the pool for the next throw. When the cover object
 * disappears the thrower runs away and returns itself to the pool five seconds later.
 */
using UnityEngine;
using System.Collections;

public class Thrower : MonoBehaviour, IGameObjectLifecycleListener {

	public GameObject target;
	public GameObject hidingObj;
	public float hidingDistance;
	public float heightOffset;
	public float runningSpeed;
	public bool runAwayAfterThrowing;
	public bool hideAfterThrowing;
	public Vector3 runawayTarget;
	public bool throwOnlyFaceToFace;
	public GameObject[] thrownObjPrefabs;

    public float maxDistanceBeforeRunaway;
    /// <summary>
    /// Starts at int.MaxValue, so throwing distance is unlimited unless it is set.
    /// </summary>
    public float maxThrowingDistance = int.MaxValue;

    public ThrowMechanism throwMechanism;
    float scheduledThrowingTime;
    float expectedHitTime;
	bool inThrowingProcess;

    public float hidingPercentage;
    public FloatRange hidingDurationRange;

	bool isHiding;
	bool isReadyToThrow;
	bool isRunning;

	bool hasThrown;

    float throwingTime;

	bool isInAttackLoop;

	Vector3 targetMoveLocation;

	GameObject person;
    ThrownObject thrownObj;

    AnimationClip upClip, hideClip;

    GrenadeHolder grenadeHolder;

	void Awake () {
		person = gameObject.FindChild("person");
        grenadeHolder = gameObject.GetComponentInChildren<GrenadeHolder>();

		// The run clip loops so running can last any length. The throw clip plays at double speed,
		// which fits the 0.5 s release delays below.
		person.animation.GetClip("run").wrapMode = WrapMode.Loop;

        upClip = person.animation.GetClip("knees_up");
        hideClip = person.animation.GetClip("knees_down");

        person.animation["throw"].speed = 2f;
	}

    /// <summary>
    /// Clears all throw, hide and run state, for example before the object is used again.
    /// </summary>
    public void Reset() {
        isHiding = false;
        isInAttackLoop = false;
        isReadyToThrow = false;
        scheduledThrowingTime = 0;
        expectedHitTime = 0;
        isRunning = false;
        hasThrown = false;
        throwingTime = 0;
		inThrowingProcess = false;
    }

	public bool HasThrown {
		get { return hasThrown; }
	}

    public float ThrowingTime {
        get { return throwingTime; }
    }

	void AssignThrownObject () {
		GameObject o = Utility.RandomItem (thrownObjPrefabs);
		thrownObj = GameServerProxy.getPoolManager().GetGameObject(o.name, Vector3.zero, 0, null).GetComponent<ThrownObject>();
        grenadeHolder.grenade = thrownObj;
	}

	void Start () {

	}
	
	public void DoHide () {
		if (hidingObj == null) return;

		// Stands behind the cover, on the side away from the target, hidingDistance from its
		// centre. AlignHeight keeps the thrower's own height.
		transform.position = AlignHeight (hidingObj.transform.position + (hidingObj.transform.position - target.transform.position).normalized * hidingDistance) ;
		LookAtTarget ();

		person.animation.Play ("knees_down", PlayMode.StopAll);

		isHiding = true;

		// A handler is added on each call, and only RunAway removes it.
		hidingObj.GetComponent<HidingObject>().On_HidingObjectGone += On_HidingObjectGone;
    }

    void On_HidingObjectGone(HidingObject obj) {
        RunAway();
    }

	void GetUpAndThrow () {
		person.animation.Play ("knees_up");
        StopHidingIfNeeded();
		// Calls DoThrow again once the stand-up clip ends. isHiding is false by then, so that call
		// takes the actual throw branch.
		Invoke("DoThrow", upClip.length);
	}

	public void DoRun (Vector3 targetLocation) {
        StopHidingIfNeeded();
		// Cancels any pending throw, hide or release, so running overrides them.
		CancelInvoke ();
		person.animation.Stop ();
		isRunning = true;

		targetMoveLocation = AlignHeight (targetLocation);
		LookStraightAt (targetLocation);

		person.animation.Play ("run");
	}

	public void RunToHidingPlace () {
		DoRun (hidingObj.transform.position);
	}

    void StopHidingIfNeeded() {
        isHiding = false;
    }

	void StopRunning () {
		isRunning = false;
		person.animation.Stop ("run");
	}

	public void DoThrow () {
		if (isRunning) {
			StopRunning ();
        }
		isReadyToThrow = false;
        scheduledThrowingTime = 0;
		if (isHiding) {
			GetUpAndThrow ();
		} else {
			LookAtTarget ();

			person.animation.Play ("throw", PlayMode.StopAll);
			// The object leaves the hand 0.5 s into the throw animation. Two seconds after the
			// throw, runAwayAfterThrowing takes priority over hiding.
			Invoke ("ReleaseThrownObject", 0.5f);
			if (runAwayAfterThrowing) {
				Invoke ("RunAway", 2);
			} else if (hidingObj != null && hideAfterThrowing) {
				Invoke ("DoHide", 2);
			}
		}
	}

	void RunAway() {
		CancelInvoke ();
        if(hidingObj != null)
            hidingObj.GetComponent<HidingObject>().On_HidingObjectGone -= On_HidingObjectGone;
		isReadyToThrow = false;
		DoRun (runawayTarget);
		// Running lasts up to five seconds before the thrower goes back to the pool.
		Invoke ("KillMe", 5f);
	}

    void KillMe() {
        GameServerProxy.getPoolManager().returnGameObject(gameObject);
    }

	void ReleaseThrownObject () {
		if (target != null && gameObject != null) {
            // If an object is already held but was thrown, this returns early so the same object
            // is never thrown twice.
            if (thrownObj == null)
                AssignThrownObject();
            else
                if (thrownObj.WasThrown())
                    return;
            Vector3 direction = new Vector3 (target.transform.position.x, 0, target.transform.position.z);
            thrownObj.throwMechanism = throwMechanism;
            thrownObj.GetThrown(target, 30);
			hasThrown = true;
            throwingTime = Time.time;
            // Dropping the reference marks the hand as empty, so the next throw fetches a new
            // object.
            thrownObj = null;
        }
	}

    void ThrowingProcessEnded()
    {
        inThrowingProcess = false;
        expectedHitTime = 0;
        if (thrownObj == null)
            AssignThrownObject();
    }

	public bool IsInThrowingAction () {
		// True only while a throw is under way and the held object has not left the hand yet.
		return IsInThrowingProcess() && thrownObj != null && ! thrownObj.WasThrown ();
	}

	public bool IsInThrowingProcess () {
		return inThrowingProcess;
	}

	public void SetReadyToThrow (float delay = 0) {
		person.animation.Stop ();
        if (thrownObj == null)
            AssignThrownObject();
		isReadyToThrow = true;
        // delay is added to the current time. expectedHitTime is worked out from this, so this
        // order must stay.
        scheduledThrowingTime = Time.time + delay;
        expectedHitTime = CalcExpectedHitTime();
		inThrowingProcess = true;
    }

	float CalcExpectedHitTime () {
        // Example: a delay of 2 s, hiding with a 0.5 s stand-up clip and 1.5 s in the air gives
        // now + 2 + 0.5 + 1 + 1.5 = now + 5 s.
        float timeUntilThrow = Mathf.Max(scheduledThrowingTime - Time.time, 0);
        if (IsHiding())
            timeUntilThrow += upClip.length;
        timeUntilThrow += 1; // estimate the time until the thrown object actually hits the target
        timeUntilThrow += TASingleton<LevelManager>.Instance.GetThrownObjectDurationInAir();   // the time it takes the thrown object to reach its traget
        return Time.time + timeUntilThrow;
    }

    public ThrownObject ThrownObject { 
        get { return thrownObj; } 
    }

	public bool IsHiding () {
		return isHiding;
	}

    public bool IsReadyToThrow() {
        return isReadyToThrow;
    }

	void LookAtTarget () {
        LookStraightAt (target.transform.position);
	}

	Vector3 AlignHeight (Vector3 location) {
		return new Vector3 (location.x, transform.position.y, location.z);
	}

	void LookStraightAt (Vector3 location) {
		person.transform.LookAt (AlignHeight (location));
	}

	public bool IsRunning () {
		return isRunning;
	}

	public void StartAttackLoop () {
		if (!inThrowingProcess) {
			isInAttackLoop = true;
			StartCoroutine ("DoAttackLoop");
		}
	}

	IEnumerator DoAttackLoop () {
		// Marked as busy before the first random 1–3 s wait, so StartAttackLoop cannot start a
		// second loop meanwhile.
		inThrowingProcess = true;
		yield return new WaitForSeconds (Random.Range(1f,3f));
		while (isInAttackLoop) {
			if (isHiding) {
				LookAtTarget();
				person.animation.Play("knees_up", PlayMode.StopAll);
				yield return new WaitForSeconds (upClip.length);
				isHiding = false;
			}
			person.animation.Play ("throw", PlayMode.StopAll);
			yield return new WaitForSeconds (0.5f);
			ReleaseThrownObject();

			yield return new WaitForSeconds(0.5f);
	
			// The next object is fetched half a second after the release, ready for the next pass.
			AssignThrownObject ();
			
			bool shouldHide = Utility.RandomBool(hidingPercentage);
			if (shouldHide) {
				DoHide ();
				yield return new WaitForSeconds(Utility.RandomNumber(hidingDurationRange));
			} else {
				
				yield return new WaitForSeconds(Random.Range(0.5f, 1f));
			}
		}

		// Once StopAttackLoop clears isInAttackLoop, the loop ends at its next check, the thrower
		// takes cover if it is not hiding, and the process flag is cleared.
		if (!isHiding)
			DoHide ();

		inThrowingProcess = false;
	}

    void UpdateOLD()
    {
		if (isRunning) {
			if (transform.position == targetMoveLocation) {
					StopRunning ();
			}
			else {
				transform.position = Vector3.MoveTowards (transform.position, targetMoveLocation, runningSpeed * Time.deltaTime);
			}
		} else if (target != null) {
            LookAtTarget ();
            if (Vector3.Distance (target.transform.position, transform.position) < maxDistanceBeforeRunaway) { 

                RunAway();
            }
        }
        if (target != null) {
            if (isReadyToThrow && CheckFaceToFace() && Vector3.Distance(target.transform.position, transform.position) < maxThrowingDistance && Time.time >= scheduledThrowingTime) {
                DoThrow();
            }
        }
    }

    public float GetTimeUntilExpectedHit() {
        return Mathf.Max(expectedHitTime - Time.time, 0);
    }

    public float GetExpectedHitTime() {
        return expectedHitTime;
    }

	bool CheckFaceToFace () {
		// Rotations more than 150° apart mean the thrower and target face each other. Throws are
		// only limited this way when throwOnlyFaceToFace is set.
		return !throwOnlyFaceToFace || Quaternion.Angle(person.transform.rotation, target.transform.rotation) > 150 ;
	}

	void OnDisable () {
		CancelInvoke ();
	}

	public void StopAttackLoop () {
		// CancelInvoke stops pending invokes but not the coroutine; the coroutine only ends when
		// it checks isInAttackLoop.
		CancelInvoke ();
		isInAttackLoop = false;
		if (!isHiding)
			DoHide ();
	}

	public bool IsInAttackLoop () {
		return isInAttackLoop;
	}

	public void OnResetGameObject () {
		AssignThrownObject ();
	}

	public void OnPrepareGameObject () {
	}
	
	public void OnReturnGameObject () {
		// An object that was never thrown is unarmed, so it goes back to the pool along with the
		// thrower.
		if (thrownObj != null && !thrownObj.IsArmed())
   			thrownObj.KillMe ();
	}

}
