/*
 * Base class for power-ups. It holds their shop and spawn settings, an active flag and an expiry
 * time, plus virtual hooks that subclasses extend. Activation sets the flag and, for bad
 * power-ups, starts the trick music. Deactivation clears the flag, then stops that music once
 * PUManager reports no active bad power-ups.
 */
using UnityEngine;
using System.Collections;

public class PUObject : MonoBehaviour
{
    public UISprite thumbnail;
    public int minStage;
    public bool isSurprise;
    public bool isBad;
    public bool durationBased;
    public int lifetime;
    public int price;
    public string displayName;
    public string description;
    public bool limitToOnePerStage;
    public bool isSpawnable;
    public bool puActive;
    public bool isAvailable;
    private float nextExpirationTime;
    public bool requiresPreActivation;

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public virtual void PrepareForGame()
    {
    }

    public bool IsPowerupActive()
    {
        return puActive;
    }

    public virtual IEnumerator PreActivatePowerup()
    {
        // By default, pre-activation waits a single frame.
        yield return null;
    }

    public virtual void ActivatePowerup()
    {
        puActive = true;
        if (isBad)
            TASingleton<SoundManager>.Instance.PlayTrickBkgMusic();
    }

    public virtual void DeactivatePowerup()
    {
        puActive = false;
        if (isBad && TASingleton<PUManager>.Instance.GetAllActiveBadPowerups().Count == 0)
            TASingleton<SoundManager>.Instance.StopTrickBkgMusic();
    }

    public float NextExpirationTime
    {
        get { return nextExpirationTime; }
        set { nextExpirationTime = value; }
    }
}
