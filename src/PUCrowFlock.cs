/*
 * Shows a crow flock effect while the power-up is on. The first activation spawns the effect as a
 * child of the main camera, 80 units ahead. Deactivation sends the CrowFlockWild child toward the
 * camera and destroys the effect 3 seconds later. PrepareForGame polls every 0.2 seconds until a
 * car exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PUCrowFlock : PUObject
{
    public GameObject screenEffect;
    private GameObject screenEffectInstance;
    private bool effectRunning;
    private GameObject carParent;
    
    public override void ActivatePowerup()
    {
        // The state is read before the base call, so activating while already active does not
        // spawn a second effect.
        bool wasActive = IsPowerupActive();
        base.ActivatePowerup();
        if (!wasActive)
        {
            // A flock still flying off from the last deactivation is removed now, not the new one.
            if (IsInvoking("Deactivate"))
            {
                CancelInvoke("Deactivate");
                Deactivate();
            }
            screenEffectInstance = Utility.NewInstance(screenEffect, Vector3.zero, Camera.main.gameObject, null);
            // The effect is placed 80 units along the camera's forward direction.
            screenEffectInstance.transform.position = (Camera.main.transform.position + Camera.main.transform.forward * 80);
        }
        
    }

    public override void DeactivatePowerup()
    {
        effectRunning = false;
        base.DeactivatePowerup();
        GameObject crowFlock = screenEffectInstance.FindChild("CrowFlockWild");
        // FlytoCam is reached through SendMessage by its name.
        crowFlock.SendMessage("FlytoCam", TASingleton<GameStaticConfigurator>.Instance.GetCar());
        // The delayed Deactivate is invoked by name; ActivatePowerup cancels it and runs it at
        // once if the power-up comes back on first.
        Invoke("Deactivate", 3f);
    }

    private void Deactivate()
    {
        UnityEngine.Object.Destroy(screenEffectInstance);
    }
	
	public override void PrepareForGame()
	{
		StartCoroutine(Initialize());
	}
	
	private IEnumerator Initialize()
	{
		GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
		while (car == null)
		{
			yield return new WaitForSeconds(0.2f);
			car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
		}
		carParent = car.gameObject.transform.parent.gameObject;
	}
}
