using UnityEngine;

/// <summary>
/// Placeholder handler; all its callbacks are empty.
/// </summary>
public class InputEventHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnSelectionChange(string selectedItem) {
	}
	
}
