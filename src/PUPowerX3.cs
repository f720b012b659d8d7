/*
 * A power-up whose only addition to PUObject is the PU_NAME constant.
 */
using UnityEngine;

public class PUPowerX3 : PUObject
{
    public const string PU_NAME = "PUPowerX3";

    void Start()
    {
    }
}
