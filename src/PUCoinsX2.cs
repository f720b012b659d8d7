/*
 * A power-up type known by its name constant; it adds no behaviour beyond the base class.
 */
using UnityEngine;

public class PUCoinsX2 : PUObject
{
    public const string PU_NAME = "PUCoinsX2";
    void Start () {
	}
}
