/*
 * Keeps a target yaw rotation around the world up axis and eases the local rotation toward it in
 * Update using Slerp. Rotate adds a delta to the target's current yaw. RotateTo sets an absolute
 * yaw and can undo the parent's world rotation. Either method snaps when immediate is true.
 */
using UnityEngine;

public class CameraAnchor : MonoBehaviour
{
	private Quaternion targetRotation;
	
	public float rotationX;
	
	private float targetAngle;
	private float speed = 90.0f;
	
	// Use this for initialization
	void Start( )
	{
		targetRotation = transform.localRotation;
	}
	
	// Update is called once per frame
	void Update( )
	{
		if ( targetRotation != transform.localRotation )
		{
			// The Slerp fraction is deltaTime times speed and is clamped to 1, so at 60 fps with
			// speed 90 it is 1.5 and the anchor reaches the target within a frame.
			transform.localRotation = Quaternion.Slerp( transform.localRotation, targetRotation, Time.deltaTime * speed );
		}
	}
	
	public void StopRotating ()
	{
		targetRotation = transform.localRotation;
	}
	
	public void Rotate( float delta, bool immediate = true, float speed = 90.0f )
	{
		this.speed = speed;
		// The target's yaw is read back from eulerAngles and then rebuilt around up only, so any
		// pitch or roll in the target is dropped.
		targetAngle = targetRotation.eulerAngles.y + delta;
		targetRotation = Quaternion.AngleAxis ( targetAngle, Vector3.up );
		
		if ( immediate == true )
		{
			transform.localRotation = targetRotation;
		}
	}
	
	public void RotateTo( float angle, bool immediate = false, float speed = 90.0f, bool world = false )
	{
		targetAngle = angle;
		
		this.speed = speed;
		targetRotation = Quaternion.AngleAxis ( targetAngle, Vector3.up );
		
		if ( world == true )
		{
			// Multiplying by the inverse parent rotation turns a world-space yaw into the local
			// rotation that produces it.
			targetRotation = targetRotation * Quaternion.Inverse( transform.parent.rotation );
		}
		
		if ( immediate == true )
		{
			transform.localRotation = targetRotation;
		}
	}
	
	public Quaternion TargetRotation
	{
		get
		{
			return targetRotation;
		}
		set
		{
			targetRotation = value;
		}
	}
	
	public float TargetAngle
	{
		get
		{
			return targetAngle;
		}
	}
	
}
