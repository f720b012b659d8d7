/*
 * Groups attack points under one named zone and launches attacks either on every ready point at
 * once or on one random ready point. readyAttackPoints is rebuilt from each point's CanAttack
 * before each selection, while isAttacking only tracks StartAttacking and StopAttacking calls.
 * Visibility comes from the zone's rotation button, and GetEarliestTimeUntilHit reports the
 * soonest pending hit among attacking points.
 */
using System;
using System.Collections.Generic;

public class AttackZone {
    /// <summary>
    /// Raised only by AttackAtSpecificPoint (and so by AttackIfPossible); StartAttacking's
    /// all-at-once launches are not counted.
    /// </summary>
    int                                 attacksLaunched;
    public List<AttackPoint>            attackPoints = new List<AttackPoint>();
    public float                        attackAngle;
    public CameraControlButton          rotationButton;
    public string                       name;
    bool                                isAttacking;

    /// <summary>
    /// Created lazily with the point count as capacity, then cleared and refilled in place on later
    /// calls.
    /// </summary>
    List<AttackPoint>                   readyAttackPoints;
    
    public AttackZone(string name) {
        this.name       = name;
        isAttacking     = false;
    }

    public AttackPoint FindFirstAttackPoint(Predicate<AttackPoint> match) {
        return attackPoints.Find(match);
    }

    public int AttacksLaunched {
        get {
            return attacksLaunched;
        }
    }

    /// <summary>
    /// Points that are busy are skipped, not queued, so they will not fire when they become ready.
    /// </summary>
    public void StartAttacking(float attackWarningTime) {
        isAttacking    = true;
        foreach (AttackPoint point in attackPoints) {
            // Fire everything immediately.
            if (point.CanAttack()){
                point.Attack(attackWarningTime);
            }
        }
    }

    public void StopAttacking() {
        isAttacking    = false;
        foreach (AttackPoint point in attackPoints) {
            // Every point is told to stop, even those not currently attacking.
            point.StopAttacking();
        }
    }

    void UpdateReadyAttackPoints() {
        if (readyAttackPoints == null) {
            readyAttackPoints    = new List<AttackPoint>(attackPoints.Count);
        } else {
            readyAttackPoints.Clear();
        }

        foreach (AttackPoint point in attackPoints) {
            if (point.CanAttack()) {
                readyAttackPoints.Add(point);
            }
        }
    }

    public bool CanAttack() {
        UpdateReadyAttackPoints();
        foreach (AttackPoint point in attackPoints) {
            if (point.CanAttack()) {
                return true;
            }
        }
        return false;
    }

    public AttackPoint AttackIfPossible(float warningTime) {
        UpdateReadyAttackPoints();
        // A null pick skips the attack and is returned as is, so callers see null when nothing was
        // launched.
        AttackPoint point = Utility.RandomItem(readyAttackPoints);
        if (point != null) {
            AttackAtSpecificPoint(point, warningTime);
        }
        return point;
    }

    public bool IsVisibleInCamera() {
        return (rotationButton.IsInFrontOfCamera);
    }

    public void AttackAtSpecificPoint(AttackPoint attackPoint, float warningTime) {
        UpdateReadyAttackPoints();
        attackPoint.Attack(warningTime);
        // The count rises even when the point was not in the ready list, since readiness is not
        // checked here.
        attacksLaunched++;
    }

    public bool IsAttacking() {
        return isAttacking;
    }

    public float GetEarliestTimeUntilHit() {
        // Starts at float.MaxValue, so when no point is attacking the result stays float.MaxValue;
        // callers must read that as no hit pending.
        float earliest = float.MaxValue;

        float timeUntilHit;

        foreach (AttackPoint point in attackPoints) {
            if (point.IsAttacking()) {
                timeUntilHit    = point.GetEstimatedTimeUntilHit();
                if (timeUntilHit < earliest) {
                    earliest    = timeUntilHit;
                }
            }
        }
        
        return earliest;
    }
}
