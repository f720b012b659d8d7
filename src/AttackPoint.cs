/*
 * Defines an attack source that belongs to an AttackZone and records when it last attacked, with
 * two concrete kinds: one drives a Thrower's attack loop and the other configures and starts the
 * shared AirplaneSpawner. Zone code asks CanAttack, calls Attack, then polls IsAttacking and
 * GetEstimatedTimeUntilHit, while visibility is taken from the owning zone.
 */
using UnityEngine;

public abstract class AttackPoint {
    /// <summary>
    /// Must be set before IsVisibleInCamera is called, since that method reads it without a null
    /// check.
    /// </summary>
    public AttackZone       zone;
    float                   lastAttackTime;

    public float LastAttackTime {
        get {
            return lastAttackTime;
        }
        set {
            lastAttackTime = value;
        }
    }

    public abstract void StopAttacking();
    public abstract bool IsAttacking();
    public abstract float GetEstimatedTimeUntilHit();
    public abstract bool CanAttack();
    public abstract void Attack(float warningTime);
    public abstract Vector3 GetWarningSignWorldPosition();

    public bool IsVisibleInCamera() {
        return zone.IsVisibleInCamera();
    }

    protected void AssignWarningSign(float duration) {
    }
}

class ThrowerAttackPoint : AttackPoint {
    public GameObject               hidingObject;
    public Thrower                  thrower;

    public override bool IsAttacking() {
        return thrower.IsInAttackLoop();
    }

    public override float GetEstimatedTimeUntilHit() {
        return thrower.GetTimeUntilExpectedHit();
    }

    public override bool CanAttack() {
        // A thrower already in its throwing process is not ready, so it drops out of the zone's
        // ready list until the throw ends.
        return !thrower.IsInThrowingProcess();
    }

    public override void StopAttacking() {
        thrower.StopAttackLoop();
    }

    public override Vector3 GetWarningSignWorldPosition() {
        // The warning sign hovers 10 world units above the thrower.
        return thrower.transform.position + Vector3.up * 10;
    }

    public override void Attack(float warningTime) {
        LastAttackTime    = Time.time;
        thrower.StartAttackLoop();
        AssignWarningSign(1.25f);
    }
}

class AerialAttackPoint : AttackPoint {
    public Vector3                  fromDirection;
    Airplane                        activePlane;

    public override bool IsAttacking() {
        // Counts as attacking only while a plane is held, it still has live bombs and its pooled
        // object is not back in the pool.
        return activePlane != null && activePlane.HasLiveAirbombs() && !activePlane.GetComponent<Poolable>().inPool;
    }

    public override void StopAttacking() {
        // The spawner is a singleton, so this stops plane spawning for every aerial point, not
        // only this one.
        TASingleton<AirplaneSpawner>.Instance.StopSpawning();
    }

    public override float GetEstimatedTimeUntilHit() {
        if (IsAttacking()){
            // Clamped at zero so an overdue hit reads 0: earliest hit at 12.0 with Time.time at
            // 12.5 gives 0, not -0.5.
            return Mathf.Max(activePlane.GetEarliestHitTime() - Time.time, 0);
        }

        return 0;
    }

    public override bool CanAttack() {
        return true;
    }

    public override Vector3 GetWarningSignWorldPosition() {
        return activePlane != null ? activePlane.transform.position : Vector3.zero;
    }

    public override void Attack(float warningTime) {
        LastAttackTime   = Time.time;
        TASingleton<AirplaneSpawner>.Instance.fromDirection    = fromDirection;
        // A fresh spawn interval is drawn from the current level's range on every attack.
        TASingleton<AirplaneSpawner>.Instance.spawnInterval    = Utility.RandomNumber(TASingleton<LevelManager>.Instance.GetAirplaneSpawnIntervalRange());
        TASingleton<AirplaneSpawner>.Instance.StartSpawning(2);
    }
}
