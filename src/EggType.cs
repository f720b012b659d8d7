/// <summary>
/// Egg kinds: SIMPLE is 0 and GOLDEN is 1, both set explicitly.
/// </summary>
public enum EggType
{
	SIMPLE	= 0,
	GOLDEN	= 1
}
