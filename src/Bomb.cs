/*
 * Base class for pooled bombs that damage enemies inside a sphere. The pool calls
 * OnPrepareGameObject once to find the visual children and build an optional radius marker, then
 * OnResetGameObject on each reuse to clear state and run the subclass InitBomb. Game code then
 * calls SetLocation and SetArmed, and a subclass or an impact triggers Explode. Explode hits every
 * collider on the Enemies layer inside impactRadius, scores new kills, pays coins and combo bonus,
 * and can spawn a burst of child bombs. Those children share one ComboAttack, so their kills add
 * to one running combo. The bomb goes back to the pool after delayBeforeDestroy.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class Bomb : MonoBehaviour, IGameObjectLifecycleListener
{
    public const float IMMEDIATE_EXPLOSION_POWER = 10f;
	
	public const float MAX_POWER = 1000000f;
	
	public int initialLevel;
	
	public GameObject burstPrefab;
	
	public int burstCount;
	
	public int initialBalance;
	
	public bool unlimited;
	
	public int defaultPackageAmount;
	
	public bool autoLockOnTarget;
	
	public bool showRadius;
	
	public float defaultExplosionPower;
	
	public float impactRadius;
	
	public float delayBeforeDestroy;
	
	public bool immediateExplosion;
	
	public GameObject explosionEffect;
	
	public GameObject explosionEffect_Stronger;
	
	public AudioClip explosionSound;
	
	public bool playExplosionSound = true;
	
	private BombRadius radiusObj;
	
	public bool supportsRapidFire;
	
	public bool supportsDragAndDrop;
	
	protected bool armed;
	
	protected GameObject ptil;
	
	protected GameObject flame;
	
	private GameObject explosion;
	
	private GameObject smallBoom;
	
	protected GameObject visual;
	
	private bool explodeOnlyOnImpact;
	
	public bool showRadiusWhenNotArmed;
	
	private bool wasExploded;
	
	private int enemiesLayerMask;
	
	public ComboAttack comboAttack;
	
	public bool isSpecialAttack;
	
	public int fireBurstCount;
	
	public float fireBurstRadius;
	
	private string bombType;
	
	private void Awake()
	{
		// NameToLayer returns -1 for an unknown layer name, and C# masks the shift count to five
		// bits, so the mask would then become bit 31.
		enemiesLayerMask = (1 << (LayerMask.NameToLayer("Enemies")));
	}
	
	protected abstract void InitBomb();
	
	public void CancelBomb()
	{
		// Only returns the object to the pool, with no damage, score or effect.
		ReturntoPool();
	}
	
	public bool WasExploded()
	{
		return wasExploded;
	}
	
	// Use this for initialization
	private void Start()
	{
	}
	
	public bool ExplodeOnlyOnImpact
	{
		get
		{
			return explodeOnlyOnImpact;
		}
		set
		{
			explodeOnlyOnImpact = value;
		}
	}
	
	private void HideVisuals(bool hideBomb, bool hideRadius)
	{
		this.visual.SetActive(!hideBomb);
		// This only stops SetLocation from creating a new radius marker later; a marker that
		// already exists is left as it is.
		this.showRadius = !hideRadius;
	}
	
	public void HideAllVisuals()
	{
		HideVisuals(true, true);
	}
	
	public virtual bool SetLocation(Vector3 location)
	{
		transform.position = location;
		// The marker is created lazily, only once, and only when the bomb is armed or
		// showRadiusWhenNotArmed is set; UpdateVisuals then scales it.
		if (this.showRadius)
		{
			if ((this.armed || this.showRadiusWhenNotArmed))
			{
				if ((this.radiusObj == null))
				{
					this.radiusObj = TASingleton<WeaponManager>.Instance.CreateBombRadius(location).GetComponent<BombRadius>();
				}
			}
		}
		UpdateVisuals();
		// The base always accepts the location; overrides such as RoadBlast decide where the bomb
		// really goes.
		return true;
	}
	
	public BombRadius GetBombRadiusObject()
	{
		return (this.radiusObj != null ? this.radiusObj : null);
	}
	
	protected float CalcPower()
	{
		// Example: defaultExplosionPower 100 with a multiplier of 1.5 gives 150. With the x2
		// power-up it becomes 300, and with both x2 and x3 active it becomes 900, because the two
		// stack multiplicatively.
		float power = (this.defaultExplosionPower * GetWeaponPowerMultiplier());
		if ((TASingleton<PUManager>.Instance.powerupPowerX2.IsPowerupActive() == true))
		{
			power *= 2f;
		}
		if ((TASingleton<PUManager>.Instance.powerupPowerX3.IsPowerupActive() == true))
		{
			power *= 3f;
		}
		return power;
	}
	
	private bool IsMassive(float power)
	{
		return false;
	}
	
	private GameObject GetExplosionEffect(float power)
	{
		if (TASingleton<DebugManager>.Instance.disableBombEffects)
		{
			return null;
		}
		if ((explosionEffect_Stronger != null))
		{
			// t is computed from CalcPower(), not from the power argument. Example: with a default
			// of 100 and a power of 175, t = 75/150 = 0.5, so the stronger effect shows half the
			// time. At 100 or less it never shows, and at 250 or more it always does.
			float t = Mathf.InverseLerp(defaultExplosionPower, defaultExplosionPower * 2.5f, CalcPower());
			return (UnityEngine.Random.Range(0f, 1f) < t ? explosionEffect_Stronger : explosionEffect);
		}
		else
		{
			return explosionEffect;
		}
	}
	
	public virtual void ExplodeNow()
	{
		Explode();
	}
	
	private void PlayExplosionSound()
	{
		if ((playExplosionSound == false))
		{
			return;
		}
		TASingleton<SoundManager>.Instance.bigBoomSound.PlayOneShot(explosionSound);
	}

	protected virtual void Exploded()
	{
	}

    private GameObject CreateEffect(GameObject effectPrefab, Vector3 location)
    {
        // A pooled instance under the prefab's name is preferred; a fresh instance is made only
        // when the pool returns null.
        GameObject effect = GameServerProxy.getPoolManager().GetGameObject(effectPrefab.name, location, 0, null, 0, 0);
        if(effect == null)
        {
            effect = Utility.NewInstance( effectPrefab, location );
        }

        return effect;
    }

    protected void Explode()
	{
		// Disarming first stops an armed TimeBomb's Update from calling Explode again on the next
		// frame.
		armed = false;
		float power = CalcPower();
		GameObject effect = GetExplosionEffect(power);
		if ((effect != null))
		{
			// The effect sits 20 units from the bomb toward the main camera; MoveTowards does not
			// overshoot, so a camera closer than that gets the effect at its own position.
			Vector3 effectLocation = Vector3.MoveTowards (transform.position, Camera.main.transform.position, 20);
            this.CreateEffect( effect, effectLocation );
		}
		PlayExplosionSound();
		// Only the return to the pool is delayed; all damage, scoring and coin awards below happen
		// in this same call.
		this.Invoke("ReturntoPool", this.delayBeforeDestroy);
		int killCountInc = 0;
		List<CoinAwarding> coinAwardingList = new List<CoinAwarding>();
		Collider[] colliders = Physics.OverlapSphere(transform.position, impactRadius, enemiesLayerMask);
		foreach (Collider other in colliders)
		{
			// Generic enemy car
			if (other.tag == "general_car")
			{
				//boss or traffic car
				
				GeneralCarModel generalCar =  other.gameObject.GetComponent<GeneralCarModel>();
				Moveable moveable = generalCar.GetMoveable();
				bool wasDead;
				// Checking IsDead before and after Hit counts a kill only when this hit caused it.
				// If one enemy has several colliders in the sphere, only the first one scores,
				// because the later ones see it already dead.
				if ((moveable.IsDead() == false))
				{
					wasDead = false;
					moveable.Hit(power, transform.position, this.isSpecialAttack, this.bombType);
				}
				else
				{
					wasDead = true;
				}
				if (((moveable.IsDead() == true) && !wasDead))
				{
					TASingleton<ScoreManager>.Instance.EnemyKilled(other.gameObject.GetComponent<Enemy>());
					CoinAwarding coinAward = (moveable as Component).GetComponent<CoinAwarding>();
					// Every new kill gets a coin award, but only kills whose CoinAwarding supports
					// combo raise killCountInc.
					coinAwardingList.Add(coinAward);
					
					if (coinAward.supportCombo)
					{
						++killCountInc;
					}
				}
			}
			if (((other.tag == "roof_shooter") || (other.tag == "enemyexplosives")))
			{
				//roof shooter
				Enemy shooter = other.GetComponent<Enemy>();
				//explosives
				bool wasDead;
				if ((shooter.IsDead() == false))
				{
					wasDead = false;
					shooter.Hit(power, transform.position, isSpecialAttack, bombType);
				}
				else
				{
					wasDead = true;
				}
				
				if ((shooter.IsDead() == true && !wasDead))
				{
					TASingleton<ScoreManager>.Instance.EnemyKilled(shooter);
					CoinAwarding coinAward = (shooter as Component).GetComponent<CoinAwarding>();
					coinAwardingList.Add(coinAward);
					
					if (coinAward.supportCombo)
					{
						++killCountInc;
					}
				}
			}
		}
		
		if (burstPrefab != null)
		{
			// A new ComboAttack replaces any inherited one, and the combo step below adds this
			// explosion's own kills to it before the children land.
			comboAttack = new ComboAttack();
			// Example: burstCount 3 with UPGWeaponPower at level 2 gives 5 child bombs, launched
			// from 50 units above the bomb.
			int bombCount = burstCount + TASingleton<UpgradeManager>.Instance.GetUpgradeLevel("UPGWeaponPower");
			GameObject[] burstedObjects = Utility.Burst(burstPrefab, bombCount, transform.position + Vector3.up * 50, 100, 500, false, -1f);
			foreach (GameObject burstedObject in burstedObjects)
			{
				Bomb burstedBomb = burstedObject.GetComponent<Bomb>();
				if (burstedBomb != null)
				{
					// Children explode only through OnCollisionEnter on impact, and they share
					// this bomb's ComboAttack.
					burstedBomb.ExplodeOnlyOnImpact = true;
					burstedBomb.comboAttack = this.comboAttack;
					burstedBomb.SetArmed();
				}
			}
		}

		int killCount, comboBonus;
		if (comboAttack != null && killCountInc > 0)
	    {
			// With a shared attack, killCount and comboBonus are totals for the whole chain, and
			// comboBonus holds only the part not yet paid.
			comboAttack.AddKills(killCountInc);
			comboBonus = comboAttack.ComboBonus; killCount = comboAttack.KillCount;
	    }
	    else
	    {
			// Example, from ComboAttack's table: 3 kills from a lone bomb give a bonus of 10. When
			// a shared attack exists but nothing new was killed, this branch yields 0 kills and a
			// bonus of 0.
			comboBonus = ComboAttack.GetComboBonusPerKillCount(killCountInc);
			killCount = killCountInc;
	    }
		
		GameObject comboInfo = null;
		string textMessage = null;
		// A single kill gets no label; 5 or more kills use the super label.
		if (killCount >= 5)
		{
			comboInfo = TASingleton<GUIProxy>.Instance.comboLabelSuper;
		}
		else if (killCount >= 4)
		{
			comboInfo = TASingleton<GUIProxy>.Instance.comboLabel4;
		}
		else if (killCount >= 3)
		{
			comboInfo = TASingleton<GUIProxy>.Instance.comboLabel3;
		}
		else if (killCount >= 2)
		{
			comboInfo = TASingleton<GUIProxy>.Instance.comboLabel2;
		}
		
		if (comboInfo != null)
		{
			// Get viewport position for "on-screen" check
			Vector3 viewPoint = Camera.main.WorldToViewportPoint( transform.position );
			// Clamp between 25% and 75% of screen
			float cX = Mathf.Max( viewPoint.x, 0.25f );
			// Example: a viewport point of (1.2, 0.1) is clamped to (0.75, 0.25).
			cX = Mathf.Min( cX, 0.75f );
			float cY = Mathf.Max( viewPoint.y, 0.25f );
			cY = Mathf.Min( cY, 0.75f );
			viewPoint.Set( cX, cY, viewPoint.z );
			// Convert back to world space
			Vector3 scoreMessagePosition = UICamera.mainCamera.ViewportToWorldPoint( viewPoint );
			scoreMessagePosition.Set( scoreMessagePosition.x, scoreMessagePosition.y, 4f );

			// The pooled label replaces the prefab reference, and its position is set again after
			// it is fetched.
			comboInfo = GameServerProxy.getPoolManager().GetGameObject( comboInfo.name, scoreMessagePosition, 0, null, 0, 0 );
			comboInfo.transform.position = scoreMessagePosition;
		}

		if (textMessage != null)
		{
			// Get viewport position for "on-screen" check
			Vector3 viewPoint = Camera.main.WorldToViewportPoint( transform.position );
			// Clamp between 25% and 75% of screen
			float cX = Mathf.Max( viewPoint.x, 0.25f );
			cX = Mathf.Min( cX, 0.75f );
			float cY = Mathf.Max( viewPoint.y, 0.25f );
			cY = Mathf.Min( cY, 0.75f );
			viewPoint.Set( cX, cY, viewPoint.z );
			// Convert back to world space
			Vector3 scoreMessagePosition = UICamera.mainCamera.ViewportToWorldPoint( viewPoint );
			scoreMessagePosition.Set( scoreMessagePosition.x, scoreMessagePosition.y, 4f );
			
			TASingleton<GUIProxy>.Instance.CreateShortMessage( textMessage, scoreMessagePosition );
		}
		
		foreach (CoinAwarding coinAward in coinAwardingList)
		{
			// Mathf.Max with 1 keeps the debug cap at 1 or more, so combo awards can scale with killCount.
			int maxCoins = Mathf.Max(1, TASingleton<DebugManager>.Instance.maxCoins);
			// Example: with killCount 3 and maxCoins 10, a combo-supporting award gives 3 and any
			// other award gives 1.
			int maxAward = Mathf.Min(coinAward.supportCombo ? killCount : 1, maxCoins);
			coinAward.GiveAward(maxAward);
		}

		if (killCount > 1)
		{
			// In a shared combo killCount is the running total, so each later explosion that adds
			// kills reports the combo again.
			TASingleton<ScoreManager>.Instance.ComboGained();
		}

		if (comboBonus > 0)
		{
			// Example: a bonus of 4 with a level multiplier of 2 and the coins x2 power-up active
			// pays 16 coins.
			comboBonus *= TASingleton<LevelManager>.Instance.GetCoinsAwardMultiplier();
			if (TASingleton<PUManager>.Instance.powerupCoinsX2.IsPowerupActive() == true)
			{
				comboBonus *= 2;
			}
			TASingleton<CollectableManager>.Instance.incCollectable("Coin", comboBonus);
			if (this.comboAttack != null)
			{
				// Clearing the paid bonus keeps later explosions in the same chain from paying it
				// again.
				this.comboAttack.ClearComboBonus();
			}
		}
		
		// This is set only after all awards, and OnCollisionEnter reads it so an impact bomb
		// explodes once.
		wasExploded = true;
		Exploded();
	}
	
	protected void ReturntoPool()
    {
        // Explode and RoadBlast call this method through Invoke by its name, so the name must stay
        // as it is.
        GameServerProxy.getPoolManager().returnGameObject(this.gameObject);
    }
    
    private void OnCollisionEnter(Collision collision)
	{
		if (explodeOnlyOnImpact && !wasExploded)
		{
			// Only impact-mode bombs react, and only when they hit objects tagged maptile or
			// roof_shooter.
			if (collision.gameObject.tag == "maptile" || collision.gameObject.tag == "roof_shooter")
			{
				Explode();
			}
		}
	}
	
	public virtual bool IsValidLocation(Vector3 location)
	{
		return true;
	}
	
	public bool IsArmed()
	{
		return armed;
	}
	
	public virtual void SetArmed()
	{
		this.armed = true;
		UpdateVisuals();
		if ((flame != null))
		{
			flame.SetActive(true);
		}
		// ExplodeNow is virtual, so a subclass decides what an immediate explosion does; TimeBomb
		// re-arms with a tiny burn time.
		if (this.immediateExplosion)
		{
			ExplodeNow();
		}
	}
	
	protected virtual void UpdateVisuals()
	{
		if ((radiusObj != null))
		{
			// The marker's scale is the diameter; for example, an impactRadius of 15 gives a scale
			// of 30.
			radiusObj.SetRadius(impactRadius * 2f);
		}
	}
	
	public virtual void OnResetGameObject()
	{
		if (visual != null){
			visual.SetActive(true);
		}
		if ((flame != null))
		{
			flame.SetActive(false);
		}
		armed = false;
		wasExploded = false;
		explodeOnlyOnImpact = false;
		// InitBomb runs after the shared flags are cleared, so subclasses see a disarmed,
		// unexploded bomb.
		InitBomb();
		if (radiusObj) 
		{
			radiusObj.gameObject.SetActive(true);
		}
	}
	
	public virtual float GetWeaponPowerMultiplier()
	{
		return TASingleton<UpgradeManager>.Instance.GetSpecialWeaponPowerMultiplier();
	}
	
	public virtual void OnPrepareGameObject()
	{
		// visual, ptil and flame stay unset when there is no child named BombVisual.
		Transform v = transform.FindChild("BombVisual");
		if ((v != null))
		{
			visual = v.gameObject;
			ptil = Utility.FindChildRecursive(visual, "Ptil");
			flame = Utility.FindChildRecursive(visual, "Flame");
		}
		smallBoom = TASingleton<WeaponManager>.Instance.smallBoom;
		if (showRadius)
		{
			// The marker is made as a child 1 unit above the bomb and starts inactive;
			// OnResetGameObject shows it.
			radiusObj = Utility.NewInstance(TASingleton<WeaponManager>.Instance.bombRadiusPrefab, Vector3.zero, gameObject, null).GetComponent<BombRadius>();
			radiusObj.gameObject.transform.localPosition = new Vector3(0f, 1f, 0f);
			radiusObj.gameObject.SetActive(false);
		}

		// The pool item type is passed to each enemy's Hit as the bomb type.
		bombType = this.GetComponent<Poolable>().ItemType;
	}
	
	public void OnReturnGameObject()
	{
		if ((radiusObj != null))
		{
			radiusObj.gameObject.SetActive(false);
		}
	}
}
