using System;
using UnityEngine;

/// <summary>
/// One attack point of a zone; a zero position means the zone's centre of view.
/// </summary>
[Serializable]
public class AttackPointConfig
{
    public int initialRound;
    public AttackPointType attackType;
    public Vector3 position;
    public HidingObject hidingObjectPrefab;
}
