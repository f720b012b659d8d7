/*
 * Replays a Chasable's recorded points one per call from a start index, then returns its current
 * next point once caught up.
 */
using UnityEngine;

public class ChaseStrategy : MovementStrategy 
{
	private Chasable target;
	private int currIndex;
	
	public ChaseStrategy(Chasable target, int initialPointIndex)
	{
		this.target = target;
		currIndex = initialPointIndex;
	}
	
	public override NavInfo GetNextPoint ()
	{
		NavInfo nextPoint;
		if (currIndex < target.GetPointCount())
		{
			nextPoint = target.GetPoint(currIndex);
			currIndex++;
		}
		else
		{
			nextPoint = target.GetNextPoint();
		}
		return nextPoint;
	}
}
