/*
 * Shows and hides a dialog object, optionally adding a fading background dimmer and tween effects.
 * ShowDialog records the current position, activates the object, creates the dimmer and notifies
 * the GameDirector singleton. CloseDialog destroys the dimmer, plays the exit tween or the entry
 * tween in reverse with CloseNow as its finish callback, and notifies the director at once.
 * CloseNow restores the recorded position and deactivates the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GUIDialog : MonoBehaviour
{
    public GameObject dimmerPrefab;
    public float dimmerZValue;
    public float dimmerAlpha;
    public bool immediatePositionAtZero;
    public Vector3 zeroPosition;
	
	Vector3 inactiveLocation;

	public UITweener enterEffect;
	public UITweener exitEffect;
    
    private UISprite dimmerSprite;

    private GameObject dimmer;

    void Start()
    {
        
    }
	
	// Update is called once per frame
	void Update()
	{
	
	}

    /// <summary>
    /// Raises alpha by a tenth of the target per step, waiting time/10 seconds between steps; with
    /// target 0.5 and time 0.3 that is +0.05 every 0.03 seconds until alpha reaches 0.5.
    /// </summary>
    IEnumerator AnimateAlpha(float targetAlpha, float time)
    {
        float delta = targetAlpha / 10f;
        while (dimmerSprite.alpha < targetAlpha)
        {
            dimmerSprite.alpha += delta;
            yield return new WaitForSeconds(time / 10);
        }
    }

	public virtual void ShowDialog(bool showEffect = true)
	{
		// Recorded so CloseNow can return the dialog here after an effect has moved it.
		inactiveLocation = transform.position;
		gameObject.SetActive(true);
        if (dimmerPrefab != null)
        {
            dimmer = (GameObject)GameObject.Instantiate(dimmerPrefab);
            dimmer.transform.parent = transform.parent.transform;
            dimmer.transform.localPosition = Vector3.forward * dimmerZValue;
            dimmer.transform.localScale = Vector3.one;
            if (dimmerAlpha > 0)
            {
                dimmerSprite = dimmer.FindChild("Background").GetComponent<UISprite>();
                dimmerSprite.alpha = 0;
                dimmer.SetActive(true);
                StartCoroutine(AnimateAlpha(dimmerAlpha, .3f));
            }

            dimmer.SetActive(true);
        }

        if (immediatePositionAtZero)
        {
            transform.localPosition = zeroPosition;
        }

	    if (enterEffect != null && showEffect)
		{
			enterEffect.Reset();
			enterEffect.enabled = true; 
		}

		TASingleton<GameDirector>.Instance.DialogOpened(this);
	}
	
	public virtual void CloseDialog(bool showEffect = true)
	{
        if (dimmer != null)
	    {
            Destroy(dimmer);
	    }

		if (exitEffect != null && showEffect)
		{
			exitEffect.Reset();
			exitEffect.enabled = true;
			exitEffect.onFinished = CloseNow;
		}
		else if (enterEffect != null && showEffect)
		{
			enterEffect.Play(false);
			enterEffect.onFinished = CloseNow;
		}
		else
		{
			CloseNow(null);
		}
		
		TASingleton<GameDirector>.Instance.DialogClosed(this);
	}
	
	void CloseNow(UITweener tweener)
	{
		// Cleared because the reverse close path sets it to CloseNow, which would otherwise hide
		// the dialog when its next entry tween finishes.
		if (enterEffect != null)
			enterEffect.onFinished = null;
		
		gameObject.transform.position = inactiveLocation;
		gameObject.SetActive(false);
	}
}
