/*
 * Shows a shield object around the player's car while the power-up is active and fades it as
 * expiry nears. PrepareForGame creates the shield once and hides it. LateUpdate moves it to the
 * car each frame after Update, and AnimateCarEffect drives Shield.AdjustTransparency.
 */
using UnityEngine;
using System.Collections;

public class PUShield : PUObject
{
    public GameObject shieldPrefab;

    private GameObject shield;
    private Shield shieldScript;
    private bool effectRunning;

    void Start()
    {
        shield = null;
    }

    void LateUpdate()
    {
        if (IsPowerupActive() && shield != null)
        {
            GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
            if (car != null)
                shield.transform.position = car.transform.position;
        }
    }

    public override void ActivatePowerup()
    {
        base.ActivatePowerup();
        if (shield != null)
        {
            shield.SetActive(true);
            StartCoroutine(AnimateCarEffect(NextExpirationTime - Time.time));
        }
    }

    public override void DeactivatePowerup()
    {
        // Assumes PrepareForGame has already created the shield.
        base.DeactivatePowerup();
        effectRunning = false;
        shield.SetActive(false);
    }

    public override void PrepareForGame()
    {
        if (shield == null)
        {
            shield = Utility.NewInstance(shieldPrefab, TASingleton<GameStaticConfigurator>.Instance.GetCar().transform.position);
            shieldScript = shield.GetComponent<Shield>();
            shield.SetActive(false);
        }
    }

    private IEnumerator AnimateCarEffect(float effectLength)
    {
        // effectRunning keeps only one fading loop running; DeactivatePowerup clears it.
        if (shield == null || effectRunning)
            yield break;

        effectRunning = true;
        while (NextExpirationTime - Time.time >= 0f && shieldScript != null)
        {
            // The factor is the fraction of time left: with 10 s total and 5 s remaining, the
            // shield's alpha is halved.
            shieldScript.AdjustTransparency((NextExpirationTime - Time.time) / effectLength);
            yield return new WaitForSeconds(0.2f);
        }
    }
}
