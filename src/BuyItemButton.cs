using UnityEngine;

/// <summary>
/// The lobby looks items up by this name when the button is clicked.
/// </summary>
public class BuyItemButton : MonoBehaviour {
	// used to identify which powerup / weapon / upgrades clicked
	public string itemName;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
