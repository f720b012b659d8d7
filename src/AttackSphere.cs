/*
 * An attacker that, when killed, detonates the armed, live thrown object it belongs to in place of
 * the base effects and despawn; SetRadius scales it evenly on all axes.
 */
using UnityEngine;

public class AttackSphere : Attacker
{
    public override void KillMe (bool mapEffect, bool screenEffect)
    {
        ThrownObject throwObj = Utility.FindComponentIncludingParents<ThrownObject> (gameObject);
        if (throwObj != null && throwObj.IsAlive && throwObj.IsArmed ()) {
            throwObj.Explode ();
        }
    }
    
    public void SetRadius (float radius) {
        gameObject.transform.localScale = Vector3.one * radius;
    }
}
