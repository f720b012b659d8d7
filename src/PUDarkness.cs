/*
 * Shows a full-screen dark overlay while the power-up is on. The overlay is created under the GUI
 * center anchor once PrepareForGame's coroutine finds that anchor. Activation shows it and plays
 * its TweenAlpha forward. Deactivation plays the tween backward and hides the overlay after 1
 * second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PUDarkness : PUObject
{
    public AudioSource activationSound;
    public GameObject screenEffect;
    private GameObject screenEffectInstance;
    private TweenAlpha tweenAlpha;
    private bool effectRunning;
    
    public override void ActivatePowerup()
    {
        base.ActivatePowerup();
        // A switch-off still pending from the last deactivation would hide the new overlay.
        CancelInvoke("Deactivate");
        NGUITools.SetActive(screenEffectInstance, true);
        // Each activation places the overlay at local depth 8.
        screenEffectInstance.transform.localPosition = new Vector3(0f, 0f, 8f);
        tweenAlpha.Play(true);
    }

    public override void DeactivatePowerup()
    {
        effectRunning = false;
        base.DeactivatePowerup();
        tweenAlpha.Play(false);
        // The 1 second delay lets the reversed fade run before the overlay is switched off.
        Invoke("Deactivate", 1f);
    }

    private void Deactivate()
    {
        NGUITools.SetActive(screenEffectInstance, false);
        // Resetting the tween makes the next activation fade in from the start.
        tweenAlpha.Reset();
    }
	
	public override void PrepareForGame()
	{
		StartCoroutine(Initialize());
	}
	
	private IEnumerator Initialize()
	{
		// The anchor is polled every 0.2 seconds until the GUI has created it.
		while (TASingleton<GUIProxy>.Instance.centerAnchor == null)
		{
			yield return new WaitForSeconds(0.2f);
		}
		screenEffectInstance = NGUITools.AddChild(TASingleton<GUIProxy>.Instance.centerAnchor.gameObject, screenEffect);
		// The UIStretch is given the camera that renders the overlay's layer.
		screenEffectInstance.GetComponent<UIStretch>().uiCamera = NGUITools.FindCameraForLayer(screenEffectInstance.layer);
		this.tweenAlpha = screenEffectInstance.GetComponent<TweenAlpha>();
		NGUITools.SetActive(screenEffectInstance, false);
	}
}
