/*
 * Turns the object each LateUpdate to face the main camera.
 */
using UnityEngine;

public class CameraFacing : MonoBehaviour {
	
	void Start () {
	
	}
	
	void LateUpdate () {
		transform.LookAt(Camera.main.transform.position, Vector3.up);
	}
}
