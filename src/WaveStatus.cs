/// <summary>
/// Position relative to a wave: before it 0, during it 1, after it 2.
/// </summary>
public enum WaveStatus
{
	BEFORE_WAVE = 0,
	IN_WAVE = 1,
	AFTER_WAVE = 2
}
