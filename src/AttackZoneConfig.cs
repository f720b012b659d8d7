using System;
using UnityEngine;

/// <summary>
/// One attack zone of a boss wave; used from initialRound on.
/// </summary>
[Serializable]
public class AttackZoneConfig
{
    public int initialRound;
    public Vector3 centerOfView;
    public AttackPointConfig[] attackPoints;
}
