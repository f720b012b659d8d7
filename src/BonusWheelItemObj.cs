using UnityEngine;

/// <summary>
/// Tags a spawned wheel slot with its config entry, so GetSelectedItem can map the nearest slot
/// back to its prize.
/// </summary>
public class BonusWheelItemObj : MonoBehaviour {
    public BonusWheelItem item;
	
	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
