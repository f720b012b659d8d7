using UnityEngine;

public class WheelJump : MonoBehaviour {
	
	public float y;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        // Every frame the wheel's local position is reset to a height of y, and x and z are set to
        // zero.
        transform.localPosition = new Vector3(0f, y, 0f);	
	}
}
