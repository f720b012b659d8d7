/*
 * Runs powerups during a game scene. Start gathers every PUObject under this object, inactive ones
 * included. Reset, called from Init4GameScene and RunAfterRestartGameScene, sorts them into
 * spawnable, surprise and bad surprise lists for the current level and sets their lifetimes.
 * Activation stamps an expiration time, notifies PowerupIndicators and starts a coroutine that
 * deactivates the powerup once that time has passed. Powerups that need pre-activation first run
 * their own coroutine. The class also tracks when the last surprise was awarded and one scheduled
 * health award time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PUManager : TASingleton<PUManager>
{
    public float minTimeBetweenSurprises;
    public float maxTimeBetweenSurprises;
    public float minTimeBeforeFirstSurprise;
    public int basePowerupDuration;

    public GameObject healthBoxPrefab;
    public GameObject surprisePrefab;
    public GameObject badSurprisePrefab;

    public PUPowerX2 powerupPowerX2;
    public PUPowerX3 powerupPowerX3;
    public PUCoinsX2 powerupCoinsX2;
    public PUShield powerupShield;
    public PUHealthBox powerupHealthBox;
    public PUMonstrosity powerupMonstrosity;
    public PUQuake powerupQuake;
    public PUDarkness powerupDarkness;
    public PULimoMania powerupLimoMania;
    public PUCrowFlock powerupCrowFlock;
    public PUFreeze powerupFreeze;

    private bool created = false;
    /// <summary>
    /// Filled in Start, so Reset, FindByName and the GetAllPowerups queries need Start to have run
    /// first.
    /// </summary>
    private PUObject[] allPowerups;
    private List<PUObject> surprisePowerups;
    private List<PUObject> badSurprisePowerups;
    private float lastSurpriseAwardTime = 0f;
    private List<PUObject> spawnablePUs;
    /// <summary>
    /// A negative value means no health award is pending. Reset and CancelAllScheduledHealthAwards
    /// set it to -1.
    /// </summary>
    private float nextScheduledHealthAwardTime;

    /// <summary>
    /// Both start as empty delegates, so invoking them with no subscribers does nothing rather than
    /// throwing.
    /// </summary>
    public static Action OnSurpriseAwarded = delegate {};
    public static Action OnHealthAwarded = delegate {};


    void Awake()
    {
        if(!created)
        {
            created = true;
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    void Start()
    {
        allPowerups = GetComponentsInChildren<PUObject>(true);
    }

    public void DeactivatePowerup(PUObject pu)
    {
        // PowerupIndicators is told about the deactivation only when an instance exists.
        pu.DeactivatePowerup();      
        if(TASingleton<PowerupIndicators>.Instance != null)
        {
            TASingleton<PowerupIndicators>.Instance.PowerupDeactivated(pu);
        }
    }

    public void DeactivateAllActivePowerups()
    {
        foreach(PUObject pu in allPowerups)
        {
            if(pu.IsPowerupActive())
            {
                DeactivatePowerup(pu);
            }
        }
    }

    public void ActivatePowerup(PUObject pu)
    {
        ActivatePowerup(pu, pu.lifetime);
    }

    public void ActivatePowerup(PUObject pu, float duration)
    {
        if(pu.requiresPreActivation == true)
        {
            StartCoroutine(PreActivate(pu, duration));
        }
        else
        {
            // The expiration time is stored on the powerup so that a renewal can push it later.
            // Say a powerup is activated at 0 for 10 and renewed at 6 for 10. The first check runs
            // at 10, sees 10 - 16 < 0 and leaves it active. The second check runs at 16 and
            // deactivates it.
            pu.NextExpirationTime = Time.time + duration;
            pu.ActivatePowerup();
            TASingleton<PowerupIndicators>.Instance.PowerupActivated(pu, duration);
            StartCoroutine(CheckPowerupExpiration(pu, duration));
        }
    }

    private IEnumerator PreActivate(PUObject pu, float duration)
    {
        // The indicator is notified before pre-activation, so it is already showing while
        // PreActivatePowerup's coroutine runs.
        TASingleton<PowerupIndicators>.Instance.PowerupActivated(pu, duration);
        yield return StartCoroutine(pu.PreActivatePowerup());

        // now only do the activatePowerup since the pre-activated bits were already done above
        // we also setup the deactivation here so the remaining countdown timer is correct
        pu.NextExpirationTime = Time.time + duration;
        pu.ActivatePowerup();
        StartCoroutine(CheckPowerupExpiration(pu, duration));
    }

    private IEnumerator CheckPowerupExpiration(PUObject pu, float delay)
    {
        // The wait equals the duration given at activation, so the check lands on or after the
        // stored expiration unless a renewal has moved it.
        yield return new WaitForSeconds(delay);       
    
        // only deactivate if we are still active and we haven't been renewed yet
        if(pu.IsPowerupActive() == true && Time.time - pu.NextExpirationTime >= 0)
        {
            DeactivatePowerup(pu);
        }        
    }

    public void Init4GameScene()
    {
        Reset();
    }

    public void RunAfterRestartGameScene()
    {
        Reset();
    }

    /// <summary>
    /// A powerup spawns only if it is flagged spawnable and an inventory item with the same name
    /// exists and is not locked. A missing item counts as not spawnable.
    /// </summary>
    bool CanBeSpawned(PUObject pu)
    {
        if(pu.isSpawnable == false)
        {
            return false;
        }

        InventoryItem item = TASingleton<InventoryManager>.Instance.FindItemByName(pu.name);
        return item!=null && !item.IsLocked();
    }

    /// <summary>
    /// Linear search by GameObject name over all powerups; returns null when none match.
    /// </summary>
    public PUObject FindByName(String name)
    {
        foreach(PUObject pu in allPowerups)
        {
            if(pu.name == name)
            {
                return pu;
            }
        }
        return null;
    }

    public bool ShouldGiveHealthAward()
    {
        // Requires a positive scheduled time, so the -1 from Reset or a cancel never triggers. For
        // example, scheduled for 30, it returns true on frames after 30 until it is cancelled or
        // rescheduled.
        return nextScheduledHealthAwardTime > 0f && Time.time > nextScheduledHealthAwardTime;
    }

    public void CancelAllScheduledHealthAwards()
    {
        nextScheduledHealthAwardTime = -1f;
    }

    public void ScheduleHealthAward(float timeFromNow)
    {
        // Only one award is tracked, so a new call replaces any earlier schedule.
        nextScheduledHealthAwardTime = Time.time + timeFromNow;
    }

    public void HealthAwarded(float health)
    {
        if(OnHealthAwarded != null)
        {
            OnHealthAwarded();
        }
    }

    private void Reset()
    {
        lastSurpriseAwardTime = Time.time;
        nextScheduledHealthAwardTime = -1f;

        surprisePowerups = new List<PUObject>();  
        badSurprisePowerups = new List<PUObject>();

        // Every duration-based spawnable powerup gets the base duration plus the upgrade add-on.
        // Other spawnable powerups get 0; powerups skipped by the level check keep their lifetime.
        int powerupDuration = basePowerupDuration + TASingleton<UpgradeManager>.Instance.GetPowerupDurationAddOn();

        spawnablePUs = new List<PUObject>();

        foreach(PUObject pu in allPowerups)
        {
            // Powerups that are not spawnable, or whose minStage is above the current level, are
            // simply marked available and join no list.
            if(pu.isSpawnable == true && pu.minStage <= TASingleton<LevelManager>.instance.GetCurrentCalculatedLevel())
            {
                // Bad powerups join their list without the inventory check, and their isAvailable
                // is left unchanged.
                if(pu.isBad == true) 
                {
                    badSurprisePowerups.Add(pu);
                }
                else if(CanBeSpawned(pu) == true)
                {
                    pu.isAvailable = true;
                    spawnablePUs.Add(pu);
                    if(pu.isSurprise == true)
                    {
                        surprisePowerups.Add(pu);
                    }
                }
                else
                {
                    pu.isAvailable = false;
                }

                pu.lifetime = (pu.durationBased) ? powerupDuration : 0;
            }
            else
            {
                pu.isAvailable = true;
            }

            // Called for every powerup, whichever branch it took.
            pu.PrepareForGame();
        }
    }

    public float GetLastSurpriseAwardTime()
    {
        return lastSurpriseAwardTime;
    }

    public float GetTimeSinceLastSurpriseAward()
    {
        return Time.time - lastSurpriseAwardTime;
    }

    public bool HasAvailablePowerups()
    {
        return spawnablePUs.Count > 0;
    }

    public void SurpriseAwarded()
    {
        lastSurpriseAwardTime = Time.time;
        OnSurpriseAwarded();
    }

    public int GetAvailablePowerupCount()
    {
        return spawnablePUs.Count;
    }

    public PUObject RandomizeSurprisePowerup(bool isBad)
    {
        PUObject pu = null;

        if(isBad)
        {
            // A debug forceSurprise name overrides the random pick. It is looked up across all
            // powerups, so the result may lie outside the list, or be null.
            pu = TASingleton<DebugManager>.Instance.forceSurprise==null ?  Utility.RandomItem(badSurprisePowerups) : FindByName(TASingleton<DebugManager>.Instance.forceSurprise);
            // Removing a once-per-stage powerup from the list means it can be drawn only once
            // until the next Reset rebuilds the lists.
            if(pu != null && pu.limitToOnePerStage == true)
            {
                badSurprisePowerups.Remove(pu);
            }
        }
        else
        {
            pu = TASingleton<DebugManager>.Instance.forceSurprise==null ?  Utility.RandomItem(surprisePowerups) : FindByName(TASingleton<DebugManager>.Instance.forceSurprise);
            if(pu != null && pu.limitToOnePerStage == true)
            {
                surprisePowerups.Remove(pu);
            }
        }

        return pu;
    }

    public int GetAvailableBadPowerups()
    {
        return badSurprisePowerups.Count;
    }

    public List<PUObject> GetAllBadPowerups()
    {
        return GetAllPowerups(pu => pu.isBad);
    }

    public List<PUObject> GetAllGoodPurchasablePowerups()
    {
        return GetAllPowerups(pu => pu.price > 0 && pu.isBad == false);
    }

    public List<PUObject> GetAllActiveBadPowerups()
    {
        return GetAllPowerups(pu => pu.puActive == true && pu.isBad == true);
    }

    /// <summary>
    /// Builds a new list on each call from all powerups, ignoring the spawnable lists built by
    /// Reset.
    /// </summary>
    public List<PUObject> GetAllPowerups(Predicate<PUObject> predicate)
    {
        List<PUObject> powerups = new List<PUObject>();
        
        foreach(PUObject pu in allPowerups)
        {
            if(predicate(pu))
            {
                powerups.Add(pu);
            }
        }

        return powerups;
    }

    void On_GameReady()
    {
    
    }

    public void On_GameStop()
    {
        // Goes through DeactivatePowerup so that indicators are updated along with each powerup.
        DeactivateAllActivePowerups();
    }
    
    void OnEnable()
    {
        // Both OnDisable and OnDestroy unsubscribe. Removing a new delegate instance works because
        // delegates compare equal by target and method.
        GameWorldController.On_GameReady += new GameWorldController.OnGameReadyHandler(On_GameReady);
        GameManager.On_GameStop += new GameManager.OnGameStopHandler(On_GameStop);
    }

    void OnDisable()
    {
        GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler(On_GameReady);
        GameManager.On_GameStop -= new GameManager.OnGameStopHandler(On_GameStop);
    }

    void OnDestroy()
    {
        GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler(On_GameReady);
        GameManager.On_GameStop -= new GameManager.OnGameStopHandler(On_GameStop);
    }
}
