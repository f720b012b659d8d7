using UnityEngine;

/// <summary>
/// Holds a TweenPosition reference for the inspector and has no behaviour.
/// </summary>
public class tray : MonoBehaviour {

	public TweenPosition tweenPos;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
