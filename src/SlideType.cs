/// <summary>
/// Sliding surface: water 1, oil 2, or none 3; no member is 0.
/// </summary>
public enum SlideType
{
	WATER = 1,
	OIL = 2,
	NONE = 3
}
