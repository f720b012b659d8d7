/*
 * A power-up that adds no behaviour to the PUObject base.
 */
using UnityEngine;

public class PUMagnet : PUObject
{
    void Start()
    {
    }
}
