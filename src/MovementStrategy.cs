/*
 * Declares an abstract source that hands out the next navigation point as a NavInfo.
 */
using UnityEngine;

public abstract class MovementStrategy
{
    public abstract NavInfo GetNextPoint();
}
