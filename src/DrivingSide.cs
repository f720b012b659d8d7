/// <summary>
/// Which side of the road is driven on: LEFT is 0 and RIGHT is 1.
/// </summary>
public enum DrivingSide {
    LEFT, RIGHT
}
