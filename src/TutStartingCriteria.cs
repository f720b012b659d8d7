/// <summary>
/// What starts a tutorial: automatic 0, custom 1, or wave start 2.
/// </summary>
public enum TutStartingCriteria
{
	AUTO = 0,
	CUSTOM,
	WAVE_START
}
