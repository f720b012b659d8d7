using System;

/// <summary>
/// Per-level setup of a boss wave, set in the Inspector on WaveManager.
/// </summary>
[Serializable]
public class BossWaveConfig
{
    public BossWaveType waveType;
    public int initialRound;
    public AttackZoneConfig[] attackZones;
}
