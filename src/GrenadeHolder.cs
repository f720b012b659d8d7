using UnityEngine;

/// <summary>
/// Marks where a thrower holds its grenade; the thrower sets grenade to the object in hand.
/// </summary>
public class GrenadeHolder : MonoBehaviour
{
    public ThrownObject grenade;
}
