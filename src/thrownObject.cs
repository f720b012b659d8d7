/*
 * A pooled projectile, thrown at a target by a thrower or given its target and armed directly.
 * GetThrown fixes a target point with random sideways scatter and arms the projectile, which
 * starts a timer that explodes it after lifeDuration. With the physics mechanism a rigidbody
 * impulse carries it. With the calculated mechanism Update moves it each frame in a straight line
 * with a parabolic height added. It explodes within explosionProximity of the target, or it can be
 * intercepted for an award. Both paths end in KillMe, which clears alive and target and returns
 * the object to the pool.
 */
using UnityEngine;
public class ThrownObject : Interceptable, IGameObjectLifecycleListener
{

	public GameObject explosionRadiusPrefab;
	public GameObject hitEffect;
    public GameObject interceptionEffect;
	public GameObject target;
	public GameObject moneyBagAwardPrefab;

	public float explosionProximity;
	public float lifeDuration;
    public float maxDeviation;
	public bool showCrossHair;
    public int interceptionAwardCoins;
    public int interceptionAwardScore;
	public float maxElevation;
	float elevation;

	public ThrowMechanism throwMechanism;
	public float maxThrowingSpeed;
	float throwingSpeed;

	float throwTime;
	Vector3 throwPosition;

	GameObject crossHair;
    GameObject attackRadius;

	Vector3 targetPosition;

    public GameObject healthAwardPrefab;
    public bool attachAttacker;
    public float sizeInAir;


	public void SetArmed()
	{
		TASingleton<TutorialManager>.Instance.ShowMessage ("ThrownTutorial",gameObject);

        armed = true;
        alive = true;

        // The attack sphere is made once and reused, with its radius refreshed on each arming.
        if (attachAttacker)
        {
            if (explosionRadiusPrefab != null && attackRadius == null)
            {
                attackRadius = CreateAttackRadius(explosionProximity);
            }
            if (attackRadius != null)
            {
                attackRadius.GetComponent<AttackSphere>().SetRadius(explosionProximity);
                attackRadius.SetActive(true);
            }
        }
        Invoke("Explode", lifeDuration);
	}

    GameObject CreateAttackRadius(float radius)
    {
        GameObject attack = Utility.NewInstance(explosionRadiusPrefab, transform.position);
        attack.transform.parent = transform;
        attack.GetComponent<AttackSphere>().SetRadius(radius);
        return attack;
    }

    public override void Intercept()
    {
		if (alive) {
			// Awards are only given if the object is alive and, when attachAttacker is set, its
			// attack sphere exists. The object is returned to the pool either way.
			if(attackRadius != null || ! attachAttacker) {
				base.Intercept();
				if (interceptionEffect != null)
			    	Utility.NewInstance(interceptionEffect, transform.position);
		      
	           if(TASingleton<PUManager>.Instance.ShouldGiveHealthAward()) {
	                TASingleton<SoundManager>.Instance.PlaySurpriseCollectionSound();
	                HealthAward award = Utility.NewInstance(healthAwardPrefab, TASingleton<GUIProxy>.Instance.WorldPointToGUICameraPoint(transform.position)).GetComponent<HealthAward>();
	                award.GiveAward(TASingleton<UpgradeManager>.Instance.GetStopAttackHealthAwardValue());
	            }else {
	                TASingleton<SoundManager>.Instance.smallBoomSound.PlayOneShot(TASingleton<SoundManager>.Instance.interceptionClip);
					if (moneyBagAwardPrefab != null) {
						GameObject starAward = Utility.NewInstance(moneyBagAwardPrefab, TASingleton<GUIProxy>.Instance.WorldPointToGUICameraPoint(transform.position));
						starAward.GetComponent<MoneyBagAward>().GiveAward (interceptionAwardCoins,interceptionAwardScore);
					}
	            }
			}
        }
        KillMe();
    }

    void Update()
    {
		if (alive && armed && target != null) {
			if (Vector3.Distance(transform.position, target.transform.position) < explosionProximity) {
				Explode();
			} else if (throwMechanism == ThrowMechanism.CalculatedThrowMechanism) {
				float timeSinceThrow = Time.time - throwTime;
				float start = 0;
				float end = elevation;
				Vector3 interpolatedPosition = throwPosition + (targetPosition-throwPosition).normalized * (timeSinceThrow * throwingSpeed); 
				float ratio = (interpolatedPosition-throwPosition).magnitude / (targetPosition-throwPosition).magnitude;
				// With start 0 this is 2·r·(1−r)·elevation, a parabola that is zero at both ends.
				// Example: elevation 4 at halfway (r = 0.5) gives a height of 2.
				float interpolatedElevation = (1-ratio) * ((1-ratio)*start+ratio*end) + ratio * ((1-ratio)*end+ratio*start);
				transform.position = interpolatedPosition + interpolatedElevation * Vector3.up;
                // When the projectile reaches ground level, it activates an attack sphere of
                // radius 100, creating one if none exists.
                if (transform.position.y <= 0f)
                {
                    if (attackRadius != null)
                    {
                        attackRadius.GetComponent<AttackSphere>().SetRadius(100);
                        attackRadius.SetActive(true);
                    }
                    else
                    {
                        attackRadius = CreateAttackRadius(100);
                    }
                }
			}
		}
        if (alive && armed && crossHair != null)
        {
            crossHair.transform.position = TASingleton<WeaponManager>.Instance.GetCrossHairPosition(gameObject);
        }
	}

    public void KillMe()
    {
        alive = false;
        target = null;
        // Cancelling the lifetime timer and clearing alive stop a later Explode from acting on an
        // object that is already back in the pool.
        CancelInvoke("Explode");
        if (crossHair != null) 
            crossHair.SetActive(false);
        if (gameObject != null)
        {
            GameServerProxy.getPoolManager().returnGameObject(gameObject);
        }
        
    }

    public bool WasThrown()
    {
        // KillMe clears target, so a returned object reports that it was not thrown.
        return target != null;
    }

    public void Explode()
    {
        // The alive check makes Explode run at most once per throw, whether the timer or proximity
        // triggers it.
        if (alive)
        {
            if (hitEffect != null)
                Utility.NewInstance(hitEffect, transform.position);
            KillMe();
        }
    }

    void CreateCrossHair () {
        if (!crossHair)
            crossHair = (TASingleton<WeaponManager>.Instance.CreateCrossHair(gameObject)).gameObject;
        crossHair.SetActive(true);
    }

	void AddPhysicalForce (float power) {
		Vector3 direction = targetPosition - transform.position;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		float relativeDirectionUpness = Random.Range(0.6f,0.75f);
		// VelocityChange ignores mass. Example: power 30 with a 20-unit direction gives about 6
		// horizontally and 18–22.5 upward.
		rigidbody.AddForce ((direction*0.01f + Vector3.up*relativeDirectionUpness) *  power, ForceMode.VelocityChange);
	}

    public void GetThrown(GameObject target, float power = 30)
    {
        showCrossHair = TASingleton<WeaponManager>.Instance.isInterceptionMode;
		if (showCrossHair) 
            Invoke("CreateCrossHair", 0.2f);

        this.target = target;
        // The physics throw aims at ground level. The calculated throw keeps the current height
        // and adds the arc on top.
        float heightOffset = throwMechanism == ThrowMechanism.PhysicsThrowMechanism ? 0 : transform.position.y;
		this.targetPosition = new Vector3 (target.transform.position.x, heightOffset, target.transform.position.z);
    
		//align targetPosition for deviation
		Vector3 sameHeightDir = targetPosition-transform.position;
		// Turning the direction 90° about the up axis gives a sideways axis, so the scatter shifts
		// the aim left or right, not nearer or farther.
		Vector3 sameHeightRelativeDirection = (Quaternion.AngleAxis(90, Vector3.up)*sameHeightDir).normalized;
		float deviation = Random.Range(-maxDeviation, maxDeviation);
		targetPosition = targetPosition + sameHeightRelativeDirection*deviation;

		if (throwMechanism == ThrowMechanism.PhysicsThrowMechanism)
				AddPhysicalForce (power);
		
		SetArmed ();

		throwTime = Time.time;
		throwPosition = transform.position;
		elevation = Random.Range (maxElevation/2, maxElevation);
        // elevation is between half and all of maxElevation, so the factor is between 1 and 2 and
        // is capped at 1.1. Example: 20 units, 2 s in the air, elevation 0.6·max gives 10 × 1.1 =
        // 11, then capped by maxThrowingSpeed.
        throwingSpeed = Mathf.Min(maxThrowingSpeed, (targetPosition-transform.position).magnitude / TASingleton<LevelManager>.Instance.GetThrownObjectDurationInAir() * Mathf.Min(maxElevation / elevation,1.1f));
        transform.localScale = Vector3.one * sizeInAir;
        Invoke("CreateTrail", 0.01f);
    }

    private void CreateTrail()
    {
        TrailRenderer trail = GetComponent<TrailRenderer>();
        if (trail != null)
        {
            trail.time = TASingleton<LevelManager>.Instance.GetThrownObjectDurationInAir();
			trail.time = 1.5f;
        }
    }

    public void OnResetGameObject () {
		armed = false;
		TrailRenderer trail = GetComponent<TrailRenderer>();
		if (trail != null)
		{
			// A negative trail time removes the old trail, so a reused object does not show its
			// previous path.
			trail.time = -1;
		}
		if(attackRadius != null)
			attackRadius.SetActive(false);
        // Restores the normal scale after GetThrown set it to sizeInAir.
        transform.localScale = Vector3.one;
	}
	
	public void OnPrepareGameObject () {

	}
	
	public void OnReturnGameObject () {

	}
}
