/*
 * Base for pooled pickups: tracks distance to the main car, plays a hit sound on collisions, and
 * moves a collected item to a target each frame until it arrives. Subclasses supply the target and
 * call UpdateItem from their own Update. Collect marks the item as collecting, and EndCollection
 * raises On_ItemCollectedByUser with the item's pool type. The pool lifecycle hooks reset state on
 * reuse and add the hit AudioSource.
 */
using UnityEngine;

public abstract class CollectableItem : MonoBehaviour, IGameObjectLifecycleListener
{
    public delegate void OnItemCollectedByUser(string itemType);
    /// <summary>
    /// Listeners get the Poolable ItemType of each item when its collection ends.
    /// </summary>
    public static event OnItemCollectedByUser On_ItemCollectedByUser;

    public bool collectInGUI = true;

    protected bool collecting = false;
    protected bool collectionScheduled = false;

    public bool pickedByMagnet = false;

    public bool usePhysics = false;

    public float collectionEndDistance = 0.05f;

    public AudioClip hitSoundClip;
    private AudioSource hitSound;
    private Vector3 lastSpeed = Vector3.zero;

    public float collectionSpeed = 0f;

    /// <summary>
    /// Collection requests within this many seconds of spawning or being reset are ignored.
    /// </summary>
    private float ignoreCollectionPeriod = 0.1f;

    private float spawnTime;

    protected int originalLayer;

    protected float distanceFromMainCar = 0.0f;
    private GameObject mainCar = null;

    void OnCollisionStay(Collision collisionInfo)
    {

        if (hitSound != null)
        {
            // The sound responds to how much the relative velocity changed since the last contact
            // frame, not to the raw speed.
            float speed = (lastSpeed - collisionInfo.relativeVelocity).magnitude;
            if (speed > 20)
            {
                // Volume is the impact scaled over 0 to 70, times distance falloff: full within
                // 100 units, silent past 600. For example, a change of 35 at 350 units gives 0.5 ×
                // 0.5 = 0.25.
                hitSound.volume = Mathf.InverseLerp(0f, 70f, speed) * (1 - Mathf.InverseLerp(0f, 500f, distanceFromMainCar - 100f));
                hitSound.Play();
            }
            lastSpeed = collisionInfo.relativeVelocity;
        }
    }

    protected abstract Vector3 GetCollectionTargetPosition();

    protected virtual void Awake()
    {
		originalLayer = gameObject.layer;
    }

	protected virtual void OnEnable ()
    {
        collecting = false;
        spawnTime = Time.time;
	}

    protected virtual void Update()
    {
        if (mainCar != null)
        {
            distanceFromMainCar = Vector3.Distance(mainCar.transform.position, this.gameObject.transform.position);
        }
        else 
        {
            // The car is looked up lazily; the distance stays at its last value until a car is
            // found.
            mainCar = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        }
    }

    protected void UpdateItem()
    {
        // Collected items freeze in place while not in game.
        if (!TASingleton<GameDirector>.Instance.IsInGame())
        {
            return;
        }

        if (collecting)
        {
			var targetPosition = GetCollectionTargetPosition();

            // Arrival is within collectionEndDistance, 0.05 by default, of the target, which is
            // read again each frame as it may move.
            if (Vector3.Distance(transform.position, targetPosition) < collectionEndDistance)
            {
                EndCollection();
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position, targetPosition, collectionSpeed * Time.deltaTime);
            }
        }
    }
    public virtual void Collect()
    {
        var expirable = GetComponent<Expirable>();
        if (expirable != null)
        {
            // Expiry is switched off so the item is not removed while it is still on its way to
            // the target.
            expirable.expirationEnabled = false;
        }
        collecting = true;
    }

    public void ScheduleAutoCollect(float time)
    {
        // Invoke calls a parameterless helper, which calls CollectNow with userInitiated false.
        Invoke("CollectNowScheduled", time);
    }

    private void CollectNowScheduled()
    {
        CollectNow(false);
    }

    public void CollectNow(bool userInitiated = false)
    {
        // A request in the first ignoreCollectionPeriod seconds after spawn or reset does nothing.
        if (Time.time > spawnTime + ignoreCollectionPeriod)
        {
            Collect();
        }
    }

    protected virtual void EndCollection()
    {
		var poolable = gameObject.GetComponent<Poolable>();
		// The object must carry a Poolable component for its ItemType.
		On_ItemCollectedByUser(poolable.ItemType);
    }

    public virtual void OnResetGameObject()
    {
        if (usePhysics)
        {
            // Pooled physics items start again at rest.
            rigidbody.velocity = Vector3.zero;
        }

        collecting = false;
        spawnTime = Time.time;

    }

    public float GetDistanceFromMainCar() {
        return distanceFromMainCar;
    }

    public void OnPrepareGameObject()
    {
        if (hitSoundClip != null)
        {
            // The AudioSource used by OnCollisionStay is added here; prefabs without a
            // hitSoundClip play no hit sound.
            hitSound = gameObject.AddComponent<AudioSource>();
            hitSound.playOnAwake = false;
            hitSound.clip = hitSoundClip;
        }
    }

    public void OnReturnGameObject()
    {
    }
}
