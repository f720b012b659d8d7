/*
 * Freezes the player's car while the power-up is on. Activation plays a sound, slows the car
 * gradually, shows an effect, and starts a coroutine that adds an ice material 2.6 seconds later.
 * Deactivation stops that coroutine if it is still pending, removes the ice only if it was added,
 * restores driving, and hides the effect. The effect is built by PrepareForGame's coroutine once
 * the car has a 3D body.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PUFreeze : PUObject
{
    public AudioSource activationSound;
    public GameObject carEffect;
    public Material iceMaterial;
    private GameObject carEffectInstance;
    private bool effectRunning;
    private Coroutine freezeRoutine;
    private bool iceAdded;

    void Start()
    {
    }
    void Update()
    {
    }

    public override void ActivatePowerup()
    {
        base.ActivatePowerup();
        activationSound.Play();
        GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        Car carScript = car.GetComponent<Car>();
        float speed = carScript.actualSpeed;
        // Example: an actualSpeed of 30 passes 3 to StopGradually.
        carScript.StopGradually(speed / 10f);
        carEffectInstance.SetActive(true);
        freezeRoutine = StartCoroutine(FreezeCar(carScript));
    }

    IEnumerator FreezeCar(Car car)
    {
        yield return new WaitForSeconds(2.6f);
        car.GetComponent<CarSkin>().AddMaterial(iceMaterial);
        iceAdded = true;
        // Clearing the handle tells DeactivatePowerup there is no pending coroutine to stop.
        freezeRoutine = null;
    }

    public override void DeactivatePowerup()
    {
        effectRunning = false;
        if (freezeRoutine != null)
        {
            // Stopping the routine before the 2.6 seconds pass means the ice is never added, so
            // iceAdded stays false.
            StopCoroutine(freezeRoutine);
            freezeRoutine = null;
        }
        base.DeactivatePowerup();
        GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        // Removes the last added material, on the assumption that it is the ice one. Nothing is
        // removed if the ice was never added.
        if (iceAdded)
        {
            car.GetComponent<CarSkin>().RemoveLastMaterial();
            iceAdded = false;
        }
        Car carScript = car.GetComponent<Car>();
        carScript.ResumeDriving();
        carEffectInstance.SetActive(false);
    }
	
	public override void PrepareForGame()
	{
		StartCoroutine(Initialize());
	}
	
	private IEnumerator Initialize()
	{
		GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
		Car carScript = car.GetComponent<Car>();
		// The car and its script are fetched once, and only the car3dBody field is polled, every
		// 0.2 seconds.
		while (carScript.car3dBody == null)
		{
			yield return new WaitForSeconds(0.2f);
		}
		carEffectInstance = Utility.NewInstance(carEffect, car.transform.position, car, null);
		// The effect is raised 1 unit in world space above the car's origin.
		carEffectInstance.transform.Translate(new Vector3(0f, 1f, 0f), Space.World);
		carEffectInstance.SetActive(false);
	}
}
