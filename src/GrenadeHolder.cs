using UnityEngine;

/// <summary>
/// The thrower's hand: the grenade it is handed stays here until it is thrown.
/// </summary>
public class GrenadeHolder : MonoBehaviour
{
    public ThrownObject grenade;

    void LateUpdate()
    {
        if (grenade == null)
            return;
        if (grenade.WasThrown())
            grenade = null;
        else
            grenade.transform.position = transform.position;
    }
}
