/*
 * Pooled enemy that takes hits, shows a health bar and explodes on death. The pool lifecycle first
 * calls OnPrepareGameObject to cache the renderer and create a hidden health bar, then
 * OnResetGameObject to scale max health by the level multiplier and refill it. Hit lowers health,
 * updates the bar and the damage this enemy deals, and at zero raises the static kill event and
 * explodes. Explode runs once per reset, guarded by exploded.
 */
using UnityEngine;
using System.Collections;
public class Enemy : MonoBehaviour, IGameObjectLifecycleListener {


    public int initialLevel = 1;
    public float baseMaxHealth;   
    public float maxHealth = 30;
    public float health;
    
    public float lockIndicatorRadius= 75;
    public bool returnToPoolWhenKilled = true;
    public float difficulityRating = 0;
    public int baseDamagePercent;
    public int damagePercent = 30;
    public EnemyHealthBar healthBar;
    public GameObject explosionEffect;
    public bool hasSubExplosion;
    GameObject renderedObject;
    bool exploded = false;
	private float distanceFromMainCar;
    
    protected GameObject mainCar;
    public delegate void OnEnemyKilledByUser(string enemyType, string bombType);

    public static event OnEnemyKilledByUser On_EnemyKilledByUser; 

    /// <summary>
    /// The main car is fetched and cached when missing; the distance is only computed on later
    /// frames, so it always reflects the previous Update.
    /// </summary>
    protected virtual void Update()
    {
        if (mainCar != null)
        {
            distanceFromMainCar = Vector3.Distance(mainCar.transform.position, gameObject.transform.position);
        }
        else
        {
            mainCar = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        }
    }
    public GameObject RenderedObject
    {
        get { return renderedObject;}
        set{renderedObject = value;}
    }
    
    public bool IsDead()
    {
        return health <= 0;
    }
    
    private void UpdateHealthBar()
    {
        if (health <= 0)
        {
            if (healthBar != null)
            {
                healthBar.gameObject.SetActive(false);
            }
        }
        else
        {
            healthBar.gameObject.SetActive(true);            
            float newHealthRatio = health / maxHealth;
            healthBar.UpdateHealth(newHealthRatio);
        }
    }
    
    public virtual Vector3 GetVisualPosition()
    {
        return transform.position;
    }
    
    private void CreateHealthBar()
    {
        if (healthBar == null)
        {
           healthBar = Utility.NewInstance(TASingleton<GeneralCarSpawner>.Instance.enemyHealthBarPrefab, transform.position).GetComponent<EnemyHealthBar>();
			healthBar.Initialize(this);
            healthBar.gameObject.SetActive(false);
        }
    }
    
    public virtual void Hit(float power, Vector3 hitLocation, bool isSpecialAttack, string bombType="")
    {
        if (IsDead())
        {
            return;
        }        
        // Clamped at zero so overkill damage stays non-negative, unless the negative-health option
        // below replaces zero with float.MinValue.
        health = Mathf.Max(health - power, 0);
        
        if (DebugManager.Instance.enableNegativeHealth)
        {
            if (health <= 0)
            {
                health = float.MinValue;    
            }
        }
        UpdateHealthBar();
        if (health> 0)
        {
            float healthFactor = health / maxHealth;
            damagePercent = CalculateDamagePercent(healthFactor);
        }
        if (health <= 0)
        {
            On_EnemyKilledByUser(GetComponent<Poolable>().ItemType, bombType);
            // Explodes without the delayed pool return. For special attacks the effect shows only
            // when power is 10 or less, so a special hit of power 25 kills without it; non-special
            // kills always show it.
            Explode(false, GetVisualPosition(), isSpecialAttack ? (power <= 10) : true);
            if (hasSubExplosion)
            {
                Bomb bomb = GetComponent<Bomb>();
                if (bomb != null)
                {
                    bomb.ExplodeNow();
                }
            }
        }
    }
    
    /// <summary>
    /// Damage scales with remaining health. For example, healthFactor 0.5, baseDamagePercent 30 and
    /// a level multiplier of 2 give round(30) = 30.
    /// </summary>
    protected int CalculateDamagePercent(float healthFactor)
    {
        return Mathf.RoundToInt(healthFactor * baseDamagePercent * TASingleton<LevelManager>.Instance.GetEnemyDamageMultiplier());
    }
    
    protected virtual void KillNow()
    {
        health = 0;
        UpdateHealthBar();
    }
    
    protected void ReturntoPool()
    {
        GameServerProxy.getPoolManager().returnGameObject(this.gameObject);
        
    }
    
    protected virtual GameObject GetMainRenderer()
    {
        return Utility.FindFirstRenderedChild(gameObject);
    }
    
    /// <summary>
    /// The exploded flag makes repeat calls do nothing until OnResetGameObject clears it. With kill
    /// set, health is zeroed now and the object goes back to the pool 0.1 s later. The effect
    /// (override first) is requested from the pool by prefab name, and instantiated only when the
    /// pool returns null.
    /// </summary>
    public virtual void Explode(bool kill, Vector3 location, bool showExplosionEffect=true, GameObject explosionEffectOverride = null)
    {
        if (!exploded)
        {
            exploded = true;
            if (kill)
            {
                StartCoroutine(WaitAndKill(0.1f));
            }
                        
            TASingleton<GestureManager>.Instance.EnemyDisabled(this.gameObject);
			
			if (showExplosionEffect)
			{
				if (explosionEffect != null || explosionEffectOverride != null)
				{
					GameObject explosionObj = explosionEffectOverride != null ? explosionEffectOverride : explosionEffect;
					GameObject spillInstance = GameServerProxy.getPoolManager().GetGameObject(explosionObj.name, location, 0, null, 0, 0);
					if (spillInstance == null)
					{
						Utility.NewInstance(explosionObj, location);
					}
				}
			}
        }
    }
    
    public IEnumerator WaitAndKill(float secs)
    {
        KillNow();
        yield return new WaitForSeconds(secs);
        if (returnToPoolWhenKilled)
        {
            ReturntoPool();
        }
    }
    
    public float GetDistanceFromMainCar()
    {
        return distanceFromMainCar;
    }
    #region IGameObjectLifecycleListener implementation
    public virtual void OnResetGameObject ()
    {
        exploded = false;
        // Recomputed on every reuse from baseMaxHealth, so the inspector value of maxHealth is
        // overwritten; with baseMaxHealth 0 the enemy starts dead.
        maxHealth = baseMaxHealth * TASingleton<LevelManager>.Instance.GetEnemyHealthMultiplier();
        damagePercent = CalculateDamagePercent(1);
        health = maxHealth;
        UpdateHealthBar();
    }
    public virtual void OnPrepareGameObject()
    {
        renderedObject = GetMainRenderer();
        CreateHealthBar();
    }
    public virtual void OnReturnGameObject ()
    {
    }

    #endregion
}
