/*
 * Base for things that damage the player. KillMe spawns the optional map effect (pooled, else a
 * new instance) and the screen-centre effect, then returns the object to the pool if it is
 * Poolable or destroys it. Damage is scaled by the level's enemy multiplier unless marked fixed.
 */
using System;
using UnityEngine;

public class Attacker : MonoBehaviour
{
    public int collectScore = 2;
    public int damagePercent;
    public GameObject mapDestroyEffect;
    public GameObject screenDestroyEffect;
    public bool fixedDamagePercent;
    
    public virtual void KillMe( bool mapEffect, bool screenEffect )
    {
        if (mapDestroyEffect != null && mapEffect) {
            GameObject pooledEffect = GameServerProxy.getPoolManager().GetGameObject(mapDestroyEffect.name,
                base.transform.position,
                0f,
                null,
                0,
                0);
            // The pool returns null when it has no effect under the prefab's name, so a fresh
            // instance is made instead.
            if(pooledEffect == null) {
                Utility.NewInstance(this.mapDestroyEffect, base.transform.position);
            }
        }

        if (screenDestroyEffect != null && screenEffect) {
            Utility.NewInstance( screenDestroyEffect, 
                Camera.mainCamera.ViewportToWorldPoint( new Vector3( 0.5F, 0.5F, 0F ) ),
                TASingleton<_ObjLocator>.Instance.carScreenLayer, 
                null );
        }

        if(gameObject != null && gameObject.GetComponent<Poolable>() != null) {
            GameServerProxy.getPoolManager().returnGameObject(gameObject);
        } else if(gameObject != null) {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    public int GetCalculatedDamagePercent() {
        // Example: damagePercent 10 with a multiplier of 1.25 gives RoundToInt(12.5), which is 12
        // because Unity rounds halves to the even integer.
        return fixedDamagePercent ? 
            damagePercent : 
            Mathf.RoundToInt(damagePercent * TASingleton<LevelManager>.Instance.GetEnemyDamageMultiplier());
    }
}
