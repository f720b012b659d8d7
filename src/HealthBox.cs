/*
 * A pooled health pickup that grants health the moment it is collected: an award effect is spawned
 * at the box's screen position and the box returns to the pool. The box is removed at once while
 * the weapon manager is in interception mode.
 */
using UnityEngine;

public class HealthBox : CollectableItem
{
    public GameObject awardPrefab;
    public int healthAmount;

    /// <summary>
    /// Guards against giving the award twice; OnEnable clears it whenever the pooled box comes
    /// back.
    /// </summary>
    private bool collected;

    protected override void OnEnable()
    {
        base.OnEnable();
        collected = false;
    }

    protected override void Update()
    {
        base.Update();
        UpdateItem();

        // border interception mode
        if (TASingleton<WeaponManager>.Instance.isInterceptionMode)
        {
            GameServerProxy.getPoolManager().returnGameObject(this.gameObject);
            return;
        }
    }

    public override void Collect()
    {
        // Skips the flight to the target; collection ends right away.
        EndCollection();
    }

    protected override Vector3 GetCollectionTargetPosition()
    {
        return TASingleton<GUIProxy>.Instance.powerupIndicators.transform.position;
    }

    protected override void EndCollection()
    {
        base.EndCollection();

		if(collected) {
			return;	
		}
		
        // border interception mode
        if (TASingleton<WeaponManager>.Instance.isInterceptionMode)
        {
            GameServerProxy.getPoolManager().returnGameObject(this.gameObject);
            return;
        }
        collecting = false;
        
        TASingleton<SoundManager>.Instance.PlaySurpriseCollectionSound();
        
		//instantiating health particle
        HealthAward surprise = Utility.NewInstance(awardPrefab, TASingleton<GUIProxy>.Instance.WorldPointToGUICameraPoint(transform.position, 0))
            .GetComponent<HealthAward>();

        // The granted amount adds the upgrade bonus to the base, e.g. 20 + 5 gives 25.
        surprise.GiveAward(healthAmount + TASingleton<UpgradeManager>.Instance.GetHealthBoxValueAddOn());

        GameServerProxy.getPoolManager().returnGameObject(this.gameObject);
		collected = true;
    }
}
