/*
 * Each frame after other updates, moves this object onto the transform named "HelicopterAnchor",
 * optionally smoothing each axis, then turns it to face that target. Lock flags keep the current
 * coordinate on their axis. Freeze flags zero the matching Euler angle after the look rotation.
 */
using UnityEngine;

public class SmoothFollow3D : MonoBehaviour
{
	private const float SMOOTH_TIME = 0.3f;
	public bool LockX = false;
	public bool LockY = false;
	public bool LockZ = false;
	
	public bool useSmoothing = false;
	
	public Transform target;
	
	public bool freezeX = false;
	public bool freezeY = false;
	public bool freezeZ = false;
	
	private Transform thisTransform;
	
	private Vector3 velocity = Vector3.zero;

 	void Awake ()
    {
        thisTransform = transform;
        // SmoothDamp stores each axis's speed here between frames through its ref arguments.
        velocity = new Vector3(0.5f, 0.5f, 0.5f);
		target = GameObject.Find("HelicopterAnchor").transform;
    }
		
	void LateUpdate ()
    {
		Vector3 newPos = Vector3.zero;
		
		if(useSmoothing)
		{
			newPos.x = Mathf.SmoothDamp(thisTransform.position.x, target.position.x, ref velocity.x, SMOOTH_TIME);
			newPos.y = Mathf.SmoothDamp(thisTransform.position.y, target.position.y, ref velocity.y, SMOOTH_TIME);
			newPos.z = Mathf.SmoothDamp(thisTransform.position.z, target.position.z, ref velocity.z, SMOOTH_TIME);
		}
		else
		{
			newPos.x = target.position.x;
			newPos.y = target.position.y;
			newPos.z = target.position.z;
		}
		
		// Locks override both the smoothed and the direct target positions.
		if(LockX)
		{
			newPos.x = thisTransform.position.x;
		}
		if(LockY)
		{
			newPos.y = thisTransform.position.y;
		}		
		if(LockZ)
		{
			newPos.z = thisTransform.position.z;
		}

		transform.position = Vector3.Slerp(transform.position, newPos, Time.time);
			
		transform.LookAt (target);
			
		transform.eulerAngles = new Vector3(freezeX ? 0f : transform.eulerAngles.x,
											freezeY ? 0f : transform.eulerAngles.y,
											freezeZ ? 0f : transform.eulerAngles.z);
	}
}
