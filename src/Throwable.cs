/*
 * A pooled object that, once unparked, acts as an attacker or a collectable according to settings
 * read in UnPark. Each frame it moves toward the shared car, a fixed target, or back to its start
 * point. It returns to the pool when it arrives or when its time runs out. Touching it calls
 * HandleEvent, which raises health for collectables, plays effects and returns it to the pool at
 * once.
 */
using UnityEngine;
using System.Collections;

public class Throwable : Poolable
{

    //visual effect
    public GameObject destroyEffect;
    public GameObject collectEffect;
    public GameObject trailEffect;
    private bool forceExpiration = false;
    private GameObject destroyableObject;
    protected float flyspeed = 2.0f;
    public Vector3 flyto = Vector3.zero;
    /// <summary>
    /// Static, so all throwables share one car reference, fetched lazily from GetCar.
    /// </summary>
    protected static GameObject car;
    protected float expirationTime = 3.0f; //decay in 3 secs
    private Vector3 originalLocation;
    private bool lookAtTarget = false;

    protected ThrowableType throwableType;
    protected float starttime;
    /// <summary>
    /// Health a touched collectable grants, taken from ColIncValue; zero for other types.
    /// </summary>
    protected int effectedValue;
    protected ThrowMode flymode = ThrowMode.CAR;

    void Awake()
    {
    }

    void Start()
    {
        if (car == null)
            car = GetCar();
    }

    void Update()
    {
        if (throwableType == ThrowableType.ATTACKER)
            AttackerMode();

        if (throwableType == ThrowableType.COLLECTABLE)
            CollectableMode();
    }

    protected void AttackerMode()
    {
        if (car == null)
        {
            car = GetCar();
            // No car yet, so movement waits a frame.
            return;
        }
        if (flymode == ThrowMode.CAR)
        {
            Vector3 targetPosition = new Vector3(car.transform.position.x, car.transform.position.y, car.transform.position.z);
            // MoveTowards moves at most flyspeed per call, so speed is per frame: 2 covers 120
            // units in 60 frames.
            this.transform.position = Vector3.MoveTowards(this.transform.position, targetPosition, flyspeed);
        }

        if (flymode == ThrowMode.ONE_DIRECTION)
        {
            this.transform.position = Vector3.MoveTowards(this.transform.position, flyto, flyspeed);

            if (lookAtTarget)
            {
                // LookRotation needs a nonzero direction, so on arrival the rotation resets to
                // identity.
                if (flyto == this.transform.position)
                {
                    this.transform.rotation = Quaternion.identity;
                }
                else
                {
                    this.transform.rotation = Quaternion.LookRotation(flyto - this.transform.position);
                }
            }
        }

        if (forceExpiration || this.transform.position == flyto)
        {
            // Stopping the animation restarts the timer, so the countdown runs from arrival.
            if (this.animation != null && this.animation.isPlaying)
            {
                this.animation.Stop();
                starttime = Time.time;
            }
            // SetExpired skips the wait. The effect spawns at destroyableObject, which is this
            // object unless SetExpired supplied another.
            if (forceExpiration || expirationTime <= Utility.TimePassed(starttime))
            {
                if (destroyEffect != null)
                {
                    Utility.NewInstance(destroyEffect, destroyableObject.transform.position);
                }
                    
                GameServerProxy.getPoolManager().returnGameObject(gameObject);
            }
        }
    }

    public float GetFlySpeed()
    {
        return this.flyspeed;
    }

    protected void CollectableMode()
    {
        // A zero flyto means no target yet, so a collectable waits for SetFlyTo.
        if (flyto != Vector3.zero)
        {
            this.transform.position = Vector3.MoveTowards(this.transform.position, flyto, flyspeed);

            if (this.transform.position == flyto)
            {
                // Reaching the UnPark location ends the trip. In ROUNDTRIP, reaching any other
                // target sends it back; other modes wait there for expiry.
                if (flyto == originalLocation)
                {
                    flyto = Vector3.zero;
                    GameServerProxy.getPoolManager().returnGameObject(gameObject);
                }
                else if (flymode == ThrowMode.ROUNDTRIP)
                {
                    // Send back
                    flyto = originalLocation;
                }
            }
	    }
        // Just in case it doesnt collide or anything
		if(expirationTime <= Utility.TimePassed(starttime))
		{
		    // The timer starts in UnPark, so a collectable returns expirationTime seconds after
		    // unparking, even mid-flight.
		    GameServerProxy.getPoolManager().returnGameObject(gameObject);
		}
    }

    public override void Park()
    {
        base.Park();
        flyto = Vector3.zero;
        expirationTime = 0;
        effectedValue = 0;
    }

    public override void UnPark(Vector3 loc, float _surfaceAngle = 0)
    {
        base.UnPark(loc, _surfaceAngle);

        effectedValue = 0;
        this.transform.position = new Vector3(unParkLocation.x,
                                               unParkLocation.y,
                                               unParkLocation.z);
        this.transform.rotation = Quaternion.identity;

        // Settings are looked up by pooled type name and current rank id.
        Hashtable parameters = TASingleton<GameStaticConfigurator>.Instance.GetContainableConf(Poolable.GetTypeName(this.gameObject.name), TASingleton<RankManager>.Instance.GetId()).GetConfiguration();


        // Unboxing casts need these values stored exactly as boxed float or int, or they throw
        // InvalidCastException.
        flyspeed = (float)parameters["ThrowFlySpeed"];
        throwableType = (ThrowableType)(int)parameters["ThorwableMode"];

        if (throwableType == ThrowableType.COLLECTABLE)
        {
            effectedValue = (int)parameters["ColIncValue"];
            starttime = Time.time;
        }
        flymode = (ThrowMode)(int)parameters["FlyToMode"];
        expirationTime = (float)parameters["ExpirationTime"];

        forceExpiration = false;
        lookAtTarget = false;

        destroyableObject = this.gameObject;

        // Return point for ROUNDTRIP and end marker in CollectableMode.
        originalLocation = loc;
        
        flyto = Vector3.zero;

        if (this.animation != null && !this.animation.isPlaying)
        {
            this.animation.Play();
        }
    }

    public void SetExpired(GameObject destroyableObject)
    {
        this.forceExpiration = true;
        this.expirationTime = 0.0f;

        if (destroyableObject != null)
            this.destroyableObject = destroyableObject;
    }

    protected override void BecameInvisible(bool force = false)
    {
        base.BecameInvisible(force);
    }

    public void SetLookAtTarget(bool lookAtTarget)
    {
        this.lookAtTarget = lookAtTarget;
    }

    protected override void BecameVisible()
    {
        base.BecameVisible();
    }

    void OnEnable()
    {
        // Subscribed on enable and removed on disable or destroy, so only enabled instances react.
        EasyTouch.On_TouchDown += On_Swipe;
    }

    void OnDisable()
    {
        EasyTouch.On_TouchDown -= On_Swipe;
    }

    void OnDestroy()
    {
        EasyTouch.On_TouchDown -= On_Swipe;
    }

    public void On_Swipe(Gesture gesture)
    {
        // Runs on touch-down despite its name, and acts only if this object is the one picked.
        if (EasyTouch.GetCurrentPickedObject(0) != null || gesture.pickObject != null)
        {
            if (EasyTouch.GetCurrentPickedObject(0) == gameObject || gesture.pickObject == gameObject)
            {
                HandleEvent();
            }
        }
    }

    protected void HandleEvent()
    {
        // Only play audio and show animation when attacker or collectable  
        if (throwableType == ThrowableType.COLLECTABLE)
        {
			HealthManager.Instance.RaiseHealth(effectedValue);
			
            if (collectEffect != null)
            {
                Utility.NewInstance(collectEffect, this.transform.position);
            }
            if (trailEffect)
            {
                Utility.NewInstance(trailEffect, this.transform.position);
            }
            
        }
        if (throwableType == ThrowableType.ATTACKER)
        {
            if (destroyEffect != null)
            {
                Utility.NewInstance(destroyEffect, this.transform.position);
            }
        }
        // Every type, attacker or not, returns to the pool on touch.
        GameServerProxy.getPoolManager().returnGameObject(gameObject);
    }

    public Vector3 GetFlyTo()
    {
        return flyto;
    }

    public void SetFlyTo(Vector3 point)
    {
        flyto = point;
    }
}
