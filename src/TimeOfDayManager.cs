/// <summary>
/// Empty MonoBehaviour with no fields or methods; attaching it does nothing.
/// </summary>
public class TimeOfDayManager : UnityEngine.MonoBehaviour {
}
