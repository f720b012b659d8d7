/*
 * Left or right flag direction, marked serializable; LEFT is 0 and RIGHT is 1.
 */
using UnityEngine;

[System.Serializable]
public enum FlagDirection
{
    LEFT,
    RIGHT
}
