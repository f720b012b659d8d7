/// <summary>
/// What ends a tutorial: none 0, enemy kills 1, item collection 2, or timeout 3.
/// </summary>
public enum TutEndingCriteria
{
	NONE = 0,
	ENEMY_KILLS,
	ITEM_COLLECT,
	TIMEOUT
}
