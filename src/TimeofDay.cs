/// <summary>
/// DAY is 0 and EVENING is 1, while NIGHT is set explicitly to 4.
/// </summary>
public enum TimeofDay{ 
	DAY,EVENING,NIGHT = 4 
}
