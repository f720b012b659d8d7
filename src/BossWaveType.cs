/// <summary>
/// None is 1, so a default zero value is StopAttackWave, not None.
/// </summary>
public enum BossWaveType 
{
	StopAttackWave = 0, 	// Stop all types of attack wave , produced by the boss while active
	None = 1				// No changes
}
