/// <summary>
/// Explicit values start at 0; any stored or sent numbers depend on them.
/// </summary>
public enum AttackPointType 
{
	Thrower = 0, 				// Attack point is opposite to thrower
	Aerial = 1,					// Attack point is same as thrower
	ThrowerAndAerial = 2		// Attack point is at thrower & aerial at same time
}
