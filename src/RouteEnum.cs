/// <summary>
/// Named routes numbered from 0 with DEFAULT last, plus single, circular or back-and-forth travel
/// types.
/// </summary>
public enum RouteEnum
{
	Holon=0,
	Kineret,
	Paris,
	HolonR2,
	TelAvivR1,
	NewYorkR1,
    Rokah,
    DEFAULT
}

public enum RouteTravelType
{
	SINGLE,
	CIRCULAR,
	BACK_AND_FORTH
}
