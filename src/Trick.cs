/*
 * Evil gift, so TrickOrTreat skips the collect sound on activation.
 */
using UnityEngine;

public class Trick : TrickOrTreat
{
	protected override bool IsEvil() { return true; }
}
