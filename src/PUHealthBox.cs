/*
 * A health box power-up whose activation and deactivation do nothing.
 */
using UnityEngine;

public class PUHealthBox : PUObject
{
    void Start()
    {
    }
    void Update()
    {
    }

    public override void ActivatePowerup()
    {
    }

    public override void DeactivatePowerup()
    {
    }
}
