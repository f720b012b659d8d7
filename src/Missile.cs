/*
 * A homing bomb: while armed with a target, each frame it faces the target and moves toward it. It
 * explodes within triggerDistance, or as soon as the target is deactivated.
 */
using UnityEngine;

public class Missile : Bomb 
{
	public GameObject target;
	
	public float speed;
	
	public float triggerDistance;

	protected override void InitBomb()
	{
	}

	private void TargetHit()
	{
		ExplodeNow();
	}

	private void Update()
	{
		if (target != null && IsArmed())
		{
			if ((!target.activeSelf || Vector3.Distance(this.transform.position, target.transform.position) <= this.triggerDistance))
			{
				TargetHit();
			}
			else
			{
				this.transform.LookAt(target.transform);
				// Example: a speed of 100 at 0.02 seconds per frame moves it 2 units, never past
				// the target.
				this.transform.position = Vector3.MoveTowards(this.transform.position, target.transform.position, Time.deltaTime * speed);
			}
		}
	}

	public virtual void OnPrepareGameObject()
	{
		base.OnPrepareGameObject();
	}
}
