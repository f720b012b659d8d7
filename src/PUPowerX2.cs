/*
 * A power-up whose only addition to PUObject is the PU_NAME constant.
 */
using UnityEngine;

public class PUPowerX2 : PUObject
{
    public const string PU_NAME = "PUPowerX2";

    void Start()
    {
    }
}
