/*
 * Drives a bomb released by an Airplane toward its target each frame and handles what happens when
 * the player intercepts it. Movement runs only after SetArmed and while a target is set. A
 * crosshair is created on the first such frame and is shown only while the bomb is visible.
 * Intercept spawns an effect, grants either a health award or a coin award, then hands the object
 * to its Attacker component to be killed. OnResetGameObject clears per-use state so a pooled
 * instance can be reused.
 */
using UnityEngine;

public class AirBomb : Interceptable, IGameObjectLifecycleListener {
	
	public GameObject target;
	public float speed;
	public float rotationSpeed;
	public GameObject moneyBagAwardPrefab;
	public GameObject healthAwardPrefab;
	public GameObject interceptionEffect;

	public int interceptionAwardCoins;
	public int interceptionAwardScore;
	
	public Vector3 initialRotation;
	
	private Airplane releasingAirplane;
	private GameObject crossHair;
	
	void Update () {
		if (!armed) {
			return;
		}
		
		if (target == null) {
			return;
		}

		if (crossHair == null) {
			crossHair = TASingleton<WeaponManager>.Instance.CreateCrossHair(gameObject).gameObject;
		}

		Vector3 targetPosition = new Vector3(target.transform.position.x, target.transform.position.y, target.transform.position.z);
		
		// The releasing airplane sets speed as distance divided by the chosen flight time. For
		// example, 300 units over 3 s gives 100 units per second. Because the target keeps moving,
		// the actual arrival time can differ.
		transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
		
		if (Utility.IsVisible(transform)) {
			crossHair.transform.position = TASingleton<WeaponManager>.Instance.GetCrossHairPosition(gameObject);
			crossHair.gameObject.SetActive(true);
		}
		else {
			crossHair.gameObject.SetActive(false);		
		}
		
		transform.LookAt(target.transform);
	}
	
	public Airplane ReleasingAirplane {
		get {
			return releasingAirplane;
		}
		set {
			releasingAirplane = value;
		}
	}
	
	public void SetArmed() {
		armed = true;
	}
	
	public override void Intercept () {
		// This check makes a repeated interception do nothing, because alive is set false below
		// before the object is killed.
		if (!alive) {
			return;
		}

		base.Intercept ();

		if (interceptionEffect != null) {
			Utility.NewInstance(interceptionEffect, transform.position);
		}	
	
		GetComponent<AudioSource>().Stop();

		if(TASingleton<PUManager>.Instance.ShouldGiveHealthAward())
		{
			TASingleton<SoundManager>.Instance.PlaySurpriseCollectionSound();
			GameObject healthAwardObject = Utility.NewInstance(
					healthAwardPrefab,
					TASingleton<GUIProxy>.Instance.WorldPointToGUICameraPoint(transform.position)
					);
			
			HealthAward healthAward = healthAwardObject.GetComponent<HealthAward>();
			healthAward.GiveAward(TASingleton<UpgradeManager>.Instance.GetStopAttackHealthAwardValue());
		}
		else
		{
			TASingleton<SoundManager>.Instance.bigBoomSound.PlayOneShot(TASingleton<SoundManager>.Instance.bigBoomSound.clip);

			if (moneyBagAwardPrefab != null) {			

				GameObject moneyBagAward = Utility.NewInstance(
						moneyBagAwardPrefab,
						TASingleton<GUIProxy>.Instance.WorldPointToGUICameraPoint(transform.position)
						);
				
				MoneyBagAward coinAward = moneyBagAward.GetComponent<MoneyBagAward>();
				coinAward.GiveAward(interceptionAwardCoins, interceptionAwardScore);
			}
		}

		alive = false;
		GetComponent<Attacker>().KillMe(false, false);
	}

	void OnDisable () {
		alive = false;
		
		if (crossHair != null) {
			Destroy(crossHair);
		}
	}
	
	public void OnResetGameObject () {
		armed = false; 
		releasingAirplane = null;
		crossHair = null;
 	    target = null; 
		alive = true;
		// Integer Random.Range excludes its upper bound, so the x and z tilts each get 0 to 89
		// degrees.
		transform.rotation = Quaternion.Euler(Random.Range(0, 90), 0, Random.Range(0, 90));
	}

	public void OnPrepareGameObject () {	
		
	}
	
	public void OnReturnGameObject () {
			
	}
}
