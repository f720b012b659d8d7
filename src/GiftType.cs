/// <summary>
/// Trick is 0 and is the default gift type.
/// </summary>
public enum GiftType 
{
	Trick, 	// Trick gift type
	Treat	// Treat gift type
}
