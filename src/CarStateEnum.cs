/// <summary>
/// Car states explicitly numbered 0 to 8, covering driving, tilts, jumps, sliding, stopping and
/// waiting.
/// </summary>
public enum CarStateEnum
{
	DRIVING = 0,
	WHEELS_UP_RIGHT = 1,
	WHEELS_UP_LEFT = 2,
	JUMP = 3,
	SLIDING = 4,
	STOPPED = 5,
    WAITING = 6,
    JUMP_START = 7,
    JUMP_END = 8,
}
