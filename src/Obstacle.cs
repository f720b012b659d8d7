/*
 * Handles an obstacle's collision effects and its optional timed self-destruct.
 * GetAdditionalConfiguration reads expiration time and damage from the configuration and, for a
 * positive expiration time, polls HandleTimedExplosion; that poll arms the countdown once the car
 * comes near and calls Explode when it runs out. Splash shows road and screen splashes, parks the
 * object when destroyOnCollison is set and raises On_HitObstacle; Explode spawns the destroy
 * effect with the damage value and returns the object to the pool.
 */
using UnityEngine;
using System.Collections;

public class Obstacle : MonoBehaviour
{

    public const float MAX_CAR_DISTANCE = 200f;

    public delegate void OnHitObstacleHandler(string name);

    public static event OnHitObstacleHandler On_HitObstacle;

    public GameObject roadSplash;
    public GameObject screenSplash;
    public GameObject destroyEffect;

    public GameObject car;

    public bool destroyOnCollison = true;

    public SlideType slideEffect;

    public int damagePercent;

    private float expirationTime, starttime;

    private bool active;

    private float MAX_CAR_ANGLE = 28f;

    public bool terminate = false;

    public float locRelAngle = 90f;

    public float locRelDistance = 1000f;

    void Start()
    {
    }

    void Update()
    {
    }

    protected void HandleTimedExplosion()
    {
        if (car == null)
        {
            car = GetCar();
        }
        else
        {
            if (active)
            {
                if (expirationTime < Utility.TimePassed(starttime)) // 로컬시간으로 비교
                {
                    terminate = true;
                    Explode();
                }
            }
            else
            {
                // Until active, every tick resets starttime, so the countdown starts only from the
                // moment CheckCarDistance first succeeds.
                active = CheckCarDistance();
                starttime = Time.time;
            }
        }
    }

    public void RoadSplash()
    {
        if (roadSplash != null)
        {
            Utility.NewInstance(roadSplash, transform.position);
        }
    }

    public void Splash()
    {
        if (roadSplash != null)
        {
            Utility.NewInstance(roadSplash, transform.position);
        }

        if (screenSplash != null)
        {
            Utility.NewInstance(screenSplash, TASingleton<_ObjLocator>.Instance.topLayer.transform.position, TASingleton<_ObjLocator>.Instance.topLayer, null);
        }

        if (destroyOnCollison)
        {
            CancelInvoke("HandleTimedExplosion");
            expirationTime = 0;
            starttime = 0;
            active = false;
            // Timer state is cleared before parking so a reused instance starts disarmed.
            GetComponent<Poolable>().Park();
        }

        // The event gets the name up to the first underscore: "Cone_2" reports "Cone".
        var names = gameObject.name.Split(new char[] { '_' });

        On_HitObstacle(names[0]);
    }

    public void GetAdditionalConfiguration()
    {
        Hashtable conf = TASingleton<GameStaticConfigurator>.Instance
            .GetContainableConf(Poolable.GetTypeName(name), TASingleton<RankManager>.Instance.GetId()).GetConfiguration();

        // Unboxing casts need the stored values to be a boxed float and a boxed int; any other
        // type throws InvalidCastException.
        expirationTime = (float)conf["ExpirationTime"];
        if (expirationTime > 0)
        {
            InvokeRepeating("HandleTimedExplosion", 0.2f, 0.33f);
        }
        damagePercent = (int)conf["DamageValue"];
        terminate = false;
    }
    public void ActivateExpiration()
    {
        starttime = Time.time; // 로컬 타임으로 복잡도를 낮춘다.
    }

    public void Explode()
    {
        CancelInvoke("HandleTimedExplosion");
        if (destroyEffect != null)
        {
            GeneralExplosion destroy = destroyEffect.GetComponent<GeneralExplosion>();
            if (destroy != null)
            {
                // The damage is written onto the destroyEffect object that is then passed to
                // NewInstance.
                destroy.DamagePrec = damagePercent;
            }

            Utility.NewInstance(destroyEffect, transform.position);
        }
        expirationTime = 0;
        starttime = 0;
        active = false;

        GameServerProxy.getPoolManager().returnGameObject(gameObject);
    }
    #region Utility
    protected bool CheckCarDistance()
    {
        Vector3 angleVec = transform.position - car.transform.position;
        Vector3 forwardVec = car.transform.forward;
        // Angle and distance are kept in public fields as well as used for the decision below.
        locRelAngle = Vector3.Angle(angleVec, forwardVec);
        locRelDistance = Vector3.Distance(transform.position, car.transform.position);

        // Beyond 200 units never counts, under 150 always counts, and between them the obstacle
        // must lie within 28 degrees of the car's forward direction: 170 units at 20 degrees
        // passes, 170 units at 40 degrees fails.
        if (MAX_CAR_DISTANCE < locRelDistance)
        {
            return false;
        }
        else if (150 > locRelDistance)
        {
            return true;
        }
        else if (MAX_CAR_ANGLE < locRelAngle)
        {
            return false;
        }
        return true;
    }


    protected GameObject GetCar()
    {
        // Looks the car up by the GameObject name "Car"; HandleTimedExplosion retries on later
        // ticks while this returns null.
        return GameObject.Find("Car");
    }
    #endregion
}
