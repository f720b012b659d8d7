/*
 * Shakes the camera and shows a dust effect in front of it while the power-up is active.
 * PrepareForGame must run first: it finds the CameraShaker and creates the hidden effect under
 * MainCameraContainer.
 */
using UnityEngine;

public class PUQuake : PUObject
{
    public AudioSource activationSound;
    public GameObject screenEffect;
    public float decay;
    public float intensity;

    private GameObject screenEffectInstance;
    private bool effectRunning;
    private CameraShaker shaker;
    private float dustRate;

    public override void ActivatePowerup()
    {
        base.ActivatePowerup();
        activationSound.Play();
        effectRunning = true;

        // A reactivation before FinalStop has run ends the old effect first, so the zeroed rate is
        // not saved and the pending stop does not hide the new effect.
        if (IsInvoking("FinalStop"))
        {
            CancelInvoke("FinalStop");
            FinalStop();
        }

        screenEffectInstance.SetActive(true);
        screenEffectInstance.particleSystem.Play();
        // The emission rate is saved here so FinalStop can restore it after deactivation sets it
        // to 0.
        dustRate = screenEffectInstance.particleSystem.emissionRate;

        shaker.Shake(0f, intensity);
    }

    public override void DeactivatePowerup()
    {
        effectRunning = false;
        base.DeactivatePowerup();

        // The shake restarts with the decay value. Emission stops so existing dust can die out
        // before FinalStop hides the effect 5 s later.
        shaker.Shake(decay, intensity);
        screenEffectInstance.particleSystem.emissionRate = 0f;
        activationSound.Stop();

        Invoke("FinalStop", 5f);
    }

    private void FinalStop()
    {
        if (screenEffectInstance != null)
        {
            screenEffectInstance.SetActive(false);
            // The effect is hidden first, then its rate restored, so the next activation starts
            // with the saved emission rate.
            screenEffectInstance.particleSystem.emissionRate = dustRate;
        }
    }

    public override void PrepareForGame()
    {
        shaker = Camera.main.GetComponent<CameraShaker>();

        screenEffectInstance = Utility.NewInstance(screenEffect, Vector3.zero, GameObject.Find("MainCameraContainer"), null);
        screenEffectInstance.transform.localPosition = Vector3.zero;
        screenEffectInstance.transform.localEulerAngles = new Vector3(-90f, 0f, 0f);
        screenEffectInstance.SetActive(false);
    }
}
