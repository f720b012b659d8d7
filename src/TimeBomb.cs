/*
 * A bomb that explodes once burnDuration seconds have passed since it was armed. Meanwhile it
 * lowers its ptil child by 0.4 units in total over the burn. Impact-only bombs skip the timer.
 * ExplodeNow re-arms with a 0.0001 second burn, so the explosion happens on the next Update. The
 * visual and radius marker are hidden when power is 10 or less.
 */
using UnityEngine;

public class TimeBomb : Bomb
{
    public const float IMMEDIATE_BURN_DURATION = 0.0001f;
    public float defaultBurnDuration;
	private float armingTime;
	
	private float burnDuration;
	
	private float ptilDeltaPerSec;
	
	protected override void InitBomb()
	{
		burnDuration = defaultBurnDuration;
		// Zeroing the velocity on reset keeps a reused, non-kinematic bomb from carrying its old
		// motion.
		if ((rigidbody != null && !rigidbody.isKinematic))
		{
			rigidbody.velocity = Vector3.zero;
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if (armed)
		{
			if (ExplodeOnlyOnImpact)
			{
				return;
			}
			float timeElapsed = Time.time - armingTime;
			if (timeElapsed >= burnDuration)
			{
				// Explode clears armed, so this branch runs only once per arming.
				Explode();
			}
			else if ((ptil != null))
			{
				// Example: a burn of 2 seconds moves the ptil 0.2 units per second, 0.4 in total.
				ptil.transform.localPosition += Vector3.down * ptilDeltaPerSec * Time.deltaTime;
			}
		}
	}
    
	protected override void UpdateVisuals()
	{
        base.UpdateVisuals();
        float power = CalcPower();
        BombRadius radius = GetBombRadiusObject();
        if (power <= IMMEDIATE_EXPLOSION_POWER)
        {
            if ((radius != null))
            {
                radius.Hide();
            }
            // This runs on every visual update, so a weak bomb stays hidden whenever its location
            // changes.
            visual.SetActive(false);
        }
	}
	
	public override bool SetLocation(Vector3 location)
	{
		return base.SetLocation(location);
	}

	public override void SetArmed()
	{
        SetArmed(defaultBurnDuration);
	}

    public void SetArmed(float burnDuration)
    {
        base.SetArmed();
        this.burnDuration = burnDuration;
        armingTime = Time.time;
        ptilDeltaPerSec = 0.4f / burnDuration;
    }
    
	public override void ExplodeNow()
	{
        SetArmed(IMMEDIATE_BURN_DURATION);
	}
    
    public float GetBurnDuration() {
        return this.burnDuration;
    }
    
    public bool IsDurationSet() {
        // InitBomb resets burnDuration to the default, so this is false only when
        // defaultBurnDuration is 0 or less.
        return this.burnDuration > 0;
    }
    
    public void ExplodeNowUnlessDurationSet() {
        if (! IsDurationSet())
        {
            ExplodeNow();
        }
    }
}
