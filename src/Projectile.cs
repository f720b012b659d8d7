/*
 * Moves a pooled projectile toward a target and returns it to the pool after it arrives or is
 * exploded. Go places it, shows its children, plays a random shot sound and starts movement,
 * optionally following a GameObject plus offset. Update moves it each frame at a fixed or ramping
 * speed and, within 2 units of the target, hides the children and starts the kill timer;
 * timeToKill seconds after that or after Explode, Update returns the object to the pool. Intercept
 * awards one coin, explodes and detonates any TimeBomb on the same object.
 */
using UnityEngine;

public class Projectile : MonoBehaviour, IGameObjectLifecycleListener
{
    Vector3 followGOOffset = Vector3.zero;
    protected Vector3 targetPos;
    public AudioClip[] ShootSounds;
    private bool go = false;
    private float projectileSpeed;
    public float damagePercent;
    public float timeToKill = 1f;
    private bool kill;
    private GameObject followGO;
    private float realSpeed;
    private float killTime;
    public bool accelerate = false;
    public string HitExplosionPrefab = "Detonator-TinyBullet";
    public float explosionSize = 0f;

    // Update is called once per frame
    void Update()
    {
        // The kill timer is checked before movement and still runs after Explode has stopped
        // movement.
        if (kill && Time.time > killTime + timeToKill)
        {
            kill = false;
            GameServerProxy.getPoolManager().returnGameObject(gameObject);
        }
        if (go == true)
        {
            if (followGO)
            {
                // When following, the target is refreshed from the followed object every frame, so
                // the projectile homes in.
                targetPos = followGO.transform.position + followGOOffset;
            }
            if (accelerate == true)
            {
                // Speed ramps from 0 toward projectileSpeed, gaining projectileSpeed per second:
                // at 650 it moves at 325 after 0.5 seconds and at full speed after 1 second.
                realSpeed = Mathf.MoveTowards(realSpeed, projectileSpeed, projectileSpeed * Time.deltaTime);
                transform.position = Vector3.MoveTowards(transform.position,
                                                         targetPos, realSpeed * Time.deltaTime);
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position,
                                                         targetPos, projectileSpeed * Time.deltaTime);
            }
            transform.LookAt(targetPos);
            if ((targetPos - transform.position).magnitude < 2f)
            {
                SetChildrenActive(false);
                kill = true;
                killTime = Time.time;
                go = false;
            }
        }
    }

    public bool IsDead()
    {
        return kill;
    }

    public void Intercept()
    {
        GetComponent<CoinAwarding>().GiveAward(1);

        Explode();

        TimeBomb tb = GetComponent<TimeBomb>();
        if (tb != null)
        {
            tb.ExplodeNow();
        }
    }

    public void Explode(bool showEffect = true, bool useSound = true)
    {
        go = false;
        SetChildrenActive(false);

        if (showEffect)
        {
            // The effect is fetched from the pool at the origin and moved to the projectile's
            // position afterwards.
            var obj = GameServerProxy.getPoolManager().GetGameObject(HitExplosionPrefab, Vector3.zero, 0f, null, 0, 0);
            obj.transform.position = this.transform.position;

            obj.GetComponent<DetonatorSound>().enabled = useSound;
            obj.GetComponent<DetonatorSound>().on = useSound;
            obj.GetComponent<Detonator>().size = explosionSize;
            obj.GetComponent<Detonator>().Explode();
        }

        killTime = Time.time;

        kill = true;
    }

    public void Go(Vector3 fromPos, Vector3 toPos, float speed, GameObject followGo, Vector3 followCenterOffset)
    {
        transform.position = fromPos;
        SetChildrenActive(true);

        followGO = followGo;
        followGOOffset = followCenterOffset;

        targetPos = toPos;
        transform.LookAt(targetPos);
        this.projectileSpeed = speed;
        // Acceleration starts from rest on each shot.
        realSpeed = 0;

        go = true;

        // ShootSounds must hold at least one clip; Random.Range with integer bounds excludes the
        // upper one, so every index it returns is valid.
        audio.clip = ShootSounds[UnityEngine.Random.Range(0, ShootSounds.Length)];
        audio.Play();
    }

    private void SetChildrenActive(bool state)
    {
        foreach (Transform child in transform.Children())
        {
            child.gameObject.SetActive(state);
        }
    }

    #region IGameObjectLifecycleListener methods
    public void OnResetGameObject()
    {
    }

    public void OnPrepareGameObject()
    {
    }

    public void OnReturnGameObject()
    {
    }
    #endregion
}
