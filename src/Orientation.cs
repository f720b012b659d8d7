/// <summary>
/// Horizontal or vertical orientation, with implicit values 0 and 1.
/// </summary>
public enum Orientation 
{
	Horizontal,
	Vertical
}
