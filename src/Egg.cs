/*
 * Controls a falling egg that, once it drops below y 1, flies toward the player's car and explodes
 * on arrival or when intercepted. Awake rolls its type and coin award. The crosshair is shown only
 * when showCrossHair is set. OnEnable resets the jump and explode flags so the egg can be reused.
 */
using System;
using UnityEngine;

public class Egg : Interceptable {

	public float bounceY;
	private bool jumping = false;
	private Vector3 targetPoint;
	private GameObject modelContainer;
	private float speed;
	private EggType eggType;
	private bool exploded = false;

    public bool showCrossHair;
   
	private GameObject crossHair;

	// Use this for initialization
	void Start () {	
		
	}
	
	void Awake () {
		modelContainer = base.transform.FindChild("ModelContainer").gameObject;
		
		int awardForKilling = 0;
		// On average one egg in four is golden and worth 30; the rest are simple and worth 10.
		if (UnityEngine.Random.value < 0.25f) {
			SetEggType(EggType.GOLDEN);
			awardForKilling = 30;
		}
		else {
			SetEggType(EggType.SIMPLE);
			awardForKilling = 10;
		}
		
		GetComponent<CoinAwarding>().award = awardForKilling;
	}
	
	public void Intercept() {
		GetComponent<CoinAwarding>().GiveAward(1);
		Explode ();
	}

	public void SetEggType(EggType eggType) {
		this.eggType = eggType;
		GetComponentInChildren<EggMaterialSelector>().SelectMaterial(eggType);
	}
	
	// Update is called once per frame
	void Update () {
		if (showCrossHair)
		{
			if (crossHair == null)
			{
				crossHair = TASingleton<WeaponManager>.Instance.CreateCrossHair(gameObject).gameObject;
			}
			
			crossHair.transform.position = TASingleton<WeaponManager>.Instance.GetCrossHairPosition(gameObject);
		}
		
		if (!jumping) {
			if (transform.position.y < 1f) {
				JumpToCar();
			}
		}
		
		if (jumping && transform.position == targetPoint) {		
			Explode();
		}
	}
		
	private void JumpToCar() {
		Throwable throwable = gameObject.GetComponent<Throwable>();
		
		speed = throwable.GetFlySpeed();

		jumping = true;
		GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
		
		// The target is 300 units past the car, along the line from the egg through the car. The
		// egg therefore flies over the car rather than stopping on it.
		targetPoint = car.transform.position + (car.transform.position - transform.position).normalized * 300f;
		
		throwable.SetFlyTo(targetPoint);
		throwable.SetLookAtTarget(true);
		
		modelContainer.animation.Play();
	}
	
	public bool IsExploded() {
		return exploded;
	}
	
	public void Explode() {
		// The exploded flag makes Explode act once per activation, whether it is triggered by
		// arrival or by Intercept.
		if (!exploded) {
			exploded = true;
			modelContainer.animation.Stop();
			jumping = false;
			
			gameObject.GetComponent<Throwable>().SetExpired(modelContainer);
			
			if (crossHair != null) {
				Destroy(crossHair);
			}		
		}
	}
	
	public void OnEnable() {
		jumping = false;
		exploded = false;
	}
	
	public void OnDisable() {
		if (crossHair != null) {
			Destroy(crossHair);
		}
	}
}
