/// <summary>
/// Water quality levels, declared High first but valued from Low 0 to High 2.
/// </summary>
public enum WaterQuality
{
	High = 2,
	Medium = 1,
	Low = 0
}
