/*
 * A mine whose collider is off after each reset and on once armed. It explodes when a trigger
 * contact is tagged general_car or egg, and it is returned to the pool on any frame where
 * interception mode is on.
 */
using UnityEngine;

public class Landmine : Bomb
{
	protected override void InitBomb()
	{
		this.collider.enabled = false;
	}

	private void OnTriggerEnter(Collider other)
	{
		CheckHit(other);
	}

	private void CheckHit(Collider other)
	{
		if(armed)
		{
			if (other.tag == "general_car" || other.tag == "egg")
			{
				ExplodeNow();
			}
		}
	}

	public override void SetArmed()
	{
		base.SetArmed();
		this.collider.enabled = true;
	}

	private void Update()
	{
	    if(TASingleton<WeaponManager>.Instance.isInterceptionMode)
	    {
            ReturntoPool ();
	    }
	}
}
