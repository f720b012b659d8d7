/// <summary>
/// There is no zero member, so a default ThrowMode matches no named mode.
/// </summary>
public enum ThrowMode{
	CAR = 1,			//made by my car attack/car position (not relevant)
	ROUNDTRIP = 2,		//round throw only
	ONE_DIRECTION = 3	//throw to one direction only
}
