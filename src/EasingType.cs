/// <summary>
/// Easing curves with fixed values 0 to 6, from step and linear up to quintic.
/// </summary>
public enum EasingType 
{	
	Step = 0,
	Linear = 1,
	Sine = 2,
	Quadratic = 3,
	Cubic = 4,
	Quartic = 5,
	Quintic = 6
}
