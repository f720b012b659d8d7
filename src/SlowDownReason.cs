/// <summary>
/// Why a car slows: NONE is 0, followed by car conflict cases numbered 1 to 5.
/// </summary>
public enum SlowDownReason
{
	NONE = 0,
	CAR_INFRONT,
	CAR_INFRONT_OVERLAP,
	CAR_INJUNCTION,
	CAR_HEADTOHEAD,
	CAR_SIDEIMPACT
}
