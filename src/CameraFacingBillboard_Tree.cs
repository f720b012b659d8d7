using UnityEngine;

public class CameraFacingBillboard_Tree : MonoBehaviour {
	
	//faceForward can easily be modified into a plant that faces a target, by having the target assigned as the camera.
	//This way it works independent of MainCamera..as long as a camera is attached.
	//faceForward is mainly meant for updating shadow-casting quads for models on static plants, or in this case,
	//rotating tree impostors. Since facing the camera is independent of MainCamera, instances are assigned to enemies.
	
	
	//Use this for rotating clouds/faces to the viewer..
	public Camera m_Camera;
	public bool amActive;
	public bool autoInit;	//if set true, will run the code while still Rendering tree views.. iirc
	GameObject myContainer;
	
	void Awake()
	{
	}
	void LateUpdate () {
		
		// With autoInit on, the main camera is picked up once on the first frame.
		if(!amActive && autoInit) {
			m_Camera = Camera.main;
			amActive = true;
		}
		if(amActive == true && m_Camera != null) {
		// Aiming 250 units below the camera tilts the object. Changing this offset moves the
		// shadows.
		transform.LookAt(m_Camera.transform.position + Vector3.down*250f, Vector3.up ); //shadows will pop up if changed, some other camera tricks will need revision
		}
	}
}
