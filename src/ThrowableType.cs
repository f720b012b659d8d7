/// <summary>
/// Role of a thrown object: ATTACKER is 1 and COLLECTABLE is 2; no member is 0.
/// </summary>
public enum ThrowableType
{
	ATTACKER = 1,
	COLLECTABLE = 2
}
