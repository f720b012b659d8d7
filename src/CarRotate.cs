using UnityEngine;

public class CarRotate : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Spins at 30 degrees per second regardless of frame rate.
		transform.Rotate(Vector3.up * 30f * Time.deltaTime);
	}
	
	private void SetVisible()
	{
		gameObject.SetActive(true);
	}
}
