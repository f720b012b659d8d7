using UnityEngine;

/// <summary>
/// Relies on GenericEffect's OnEnable. The empty Start and Update stubs add no behaviour.
/// </summary>
public class HealthPickupEffect : GenericEffect
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        base.OnEnable();
    }
}
