/*
 * Non-evil gift; on activation TrickOrTreat also plays the collect sound.
 */
using UnityEngine;

public class Treat : TrickOrTreat
{
	protected override bool IsEvil() { return false; }
}
