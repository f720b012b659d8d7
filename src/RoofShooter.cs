/*
 * A roof-mounted enemy turret that turns its gun left and right and its barrel up and down toward
 * a target rotation on every frame. Update reads the Shooter component. When it can shoot and has
 * a target, AimCar points the turret at the target at high speed, and a laser line is drawn until
 * a projectile fires. Otherwise the WaitForCar coroutine, started in OnResetGameObject, turns the
 * turret slowly toward random level headings. OnPrepareGameObject must run before Update, because
 * it fetches the Shooter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class RoofShooter : Enemy 
{
	public GameObject barrel;
	public GameObject gun;
	public GameObject dude;

	public LineRenderer lazerLine;
	public GameObject lazerOrigin;

	public GameObject rayOrigin;
	private Shooter shooter;

	private int layerIndex;
	public RoofShooterContainer roofShooterContainer;

	private Vector3 direction = Vector3.zero;

	private Vector3 newPos;
	private Quaternion lookRot = Quaternion.identity;
	private float movementSpeed = 80;

	public GameObject smokePrefab;
	private GameObject smokeGO;

	
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		// The base update runs first, so a death it detects stops all aiming and turning for this
		// frame.
		base.Update();

		if (IsDead())
		{
			return;
		}


		if (shooter.CanShoot && shooter.HasTarget)
		{
			AimCar();

			if (lazerLine != null)
			{
				lazerLine.enabled = true;
				// The laser runs from the muzzle point to the target position the Shooter reports.
				lazerLine.SetPosition(0, lazerOrigin.transform.position);
				lazerLine.SetPosition(1, shooter.Target);
			}

			// The line is hidden on the frame a projectile is fired, so the beam disappears at the
			// shot.
			if (shooter.ProjectileFired && lazerLine != null)
			{
				lazerLine.enabled = false;	
			}
		}
		else if (lazerLine != null)
		{
			lazerLine.enabled = false;	
		}

		if (newPos != transform.position && newPos != Vector3.zero) 
		{
			transform.position = Vector3.MoveTowards(transform.position, newPos , 30 * Time.deltaTime);
		}

		// MoveTowardsAngle takes the shorter way around 0/360. At a speed of 350 and 60 fps, each
		// axis turns at most about 5.8 degrees per frame.
		float yAng = Mathf.MoveTowardsAngle ( gun.transform.eulerAngles.y, lookRot.eulerAngles.y,    movementSpeed * Time.deltaTime);
		float xAng = Mathf.MoveTowardsAngle ( barrel.transform.eulerAngles.x, lookRot.eulerAngles.x,    movementSpeed * Time.deltaTime);
		// Only the y angle of the gun and only the x angle of the barrel change, so the pose
		// splits into yaw and pitch.
		gun.transform.eulerAngles = new Vector3(gun.transform.eulerAngles.x, yAng, gun.transform.eulerAngles.z);
		barrel.transform.eulerAngles = new Vector3(xAng, barrel.transform.eulerAngles.y, barrel.transform.eulerAngles.z);
	}

	void AimCar()
	{
		direction = shooter.Target - rayOrigin.transform.position;
		// This fast turn speed stays in place until Wait sets it back to 40.
		movementSpeed = 350;
		lookRot = Quaternion.LookRotation(direction);
	}

	void Wait()
	{
		// Idle scanning happens only while the turret is visible on screen.
		if(Utility.IsVisible(transform, 0.1f))
		{
			Vector2 pos = UnityEngine.Random.insideUnitCircle * 160f;
			// Offsets shorter than 50 are tripled, which pushes nearby points outward. For
			// example, 40 becomes 120.
			if (pos.magnitude < 50)
			{
				pos *= 3;
			}
			
			// The target height is set to the ray origin's own height, so the direction is level
			// and the barrel returns to zero pitch.
			direction = new Vector3(transform.position.x + pos.x, rayOrigin.transform.position.y, transform.position.z + pos.y) - rayOrigin.transform.position;	
			movementSpeed = 40;
			lookRot = Quaternion.LookRotation(direction);
		}
	}

	IEnumerator WaitForCar()
	{
		float timeInterval = 1f;
	
		// A destroyed Unity object compares equal to null, so the loop ends when the turret is
		// destroyed.
		while (this != null)
		{
			if (shooter.CanShoot == false)
			{
				Wait();
				// A new random delay is picked only after an idle turn. While the turret can
				// shoot, the last delay is reused.
				timeInterval = Random.Range(0.5f,1.5f);	
			}
			yield return new WaitForSeconds( timeInterval );
		}
	}

	
	public override void Hit(float power, Vector3 hitLocation, bool isSpecialAttack, string bombType)
	{
		base.Hit(power, hitLocation, isSpecialAttack, bombType);

		UpdateSmoke();
	}

	void UpdateSmoke()
	{
		if (smokeGO != null)
		{
			smokeGO.SetActive(true);	
		}
	}
	
	public override void Explode(bool kill, Vector3 location, bool showExplosionEffect, GameObject explosionEffectOverride)
	{
		base.Explode(kill, location, showExplosionEffect, explosionEffectOverride);
		// The barrel and the operator are hidden, leaving only the base after the explosion.
		barrel.SetActive(false);
		dude.SetActive(false);
	}

	public override void OnPrepareGameObject()
	{
		base.OnPrepareGameObject();
		shooter = gameObject.GetComponent<Shooter>();
		layerIndex = 1 << LayerMask.NameToLayer("PerspectiveCar");
		layerIndex = layerIndex | 1 << LayerMask.NameToLayer("Roads");

		// assign smoke from here since this object variable is really a prefab, because when you destroy an emitter with active particle, the whole scene breaks by removing all particle	
		if (smokePrefab != null)
		{
			// An existing smoke instance is reused, so preparing the object again does not create
			// another one.
			if (smokeGO == null)
			{
				smokeGO = Utility.NewInstance(smokePrefab, transform.position, gameObject, gameObject);
			}
			smokeGO.SetActive(false);	
		}
	}

	public override void OnResetGameObject()
	{
		barrel.SetActive(true);
		dude.SetActive(true);
		base.OnResetGameObject();

		if (smokeGO != null)
		{
			smokeGO.SetActive(false);	
		}
		
		// Idle scanning restarts each time the object is reset for reuse.
		StartCoroutine(WaitForCar());
	}
}
