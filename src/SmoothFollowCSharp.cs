/*
C# version of SmoothFollow
*/

using UnityEngine;

/// <summary>
/// Follows the target from behind at distance, damps height and yaw, and pushes the camera forward
/// while the car slows.
/// </summary>
[AddComponentMenu("Camera-Control/Smooth Follow CSharp")]
public class SmoothFollow : MonoBehaviour {

	// The target we are following
	public Transform target;
	// The distance in the x-z plane to the target		
	public float distance = 10.0f;
	// the height we want the camera to be above the target		
	public float height = 5.0f;
	/// <summary>
	/// Used as Lerp factors times deltaTime: 2 at 60 fps closes about 3% of the gap per frame.
	/// </summary>
	public float heightDamping = 2.0f;
	public float distanceDamping = 2.0f;
	public float rotationDamping = 3.0f;
	public bool freezeX = false;
	public bool freezeY = false;
	public bool freezeZ = false;
	public float minDistanceDamping = 10.0f;
	public AnimationCurve stopCurve;

	float wantedRotationAngle;	
	float wantedHeight;
	
	float currentRotationAngle;
	float currentHeight;
	
	Car car;
	float lastCarSpeed;
	
	bool playingStop;
	float playTime;
	float delta;
	bool ignoreTimeScale;
	void Start()	
	{
		car = TASingleton<GameStaticConfigurator>.Instance.GetCar().GetComponent<Car>();
	}
	
	void LateUpdate () 
	{	
	    // Early out if we don't have a target
	    if (!target)
	        return;
		float deltaTime = ignoreTimeScale ? GameManager.realDeltaTime : Time.deltaTime;
			
	    // Calculate the current rotation angles
	    wantedRotationAngle = target.eulerAngles.y;
	    wantedHeight = target.position.y + height;
		
	    currentRotationAngle = transform.eulerAngles.y;
	    currentHeight = transform.position.y;
	
	    // Damp the rotation around the y-axis		
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * deltaTime);
	
	    // Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * deltaTime);

	    // Convert the angle into a rotation
	    var currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
	    
	    // Set the position of the camera on the x-z plane to:
	    // distance meters behind the target
	    transform.position = target.position;
	    transform.position -= currentRotation * Vector3.forward * distance; 
		
		// Any drop in speed since last frame counts as braking; delta is then negative.
		if(car.actualSpeed - lastCarSpeed < 0)
		{
			// Start time and drop are captured once per jolt, so it keeps its first strength while
			// the car keeps slowing.
			if(!playingStop)
			{
				playTime = Time.time;
				delta = car.actualSpeed - lastCarSpeed;
			}
	
			
			// Runs only on frames with falling speed. playingStop clears only here after 1 s, so
			// the next drop after that starts a new jolt.
			PlayStopAnim(delta);
		}
		
		lastCarSpeed = car.actualSpeed;
	
	    // Height is set after the jolt, so braking moves the camera only in x and z.
	    transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
			
	    // Always look at the target	
	    transform.LookAt (target);
			
		transform.eulerAngles = new Vector3(freezeX ? 0f : transform.eulerAngles.x,
											freezeY ? 0f : transform.eulerAngles.y,
											freezeZ ? 0f : transform.eulerAngles.z);
	}
	
	/// <summary>
	/// With true the damping runs on real time, so the camera keeps following while the game is
	/// slowed or paused.
	/// </summary>
	public void SetIgnoreTimeScale(bool ignore)
	{
		ignoreTimeScale = ignore;
	}

	void PlayStopAnim(float delta)
	{
		playingStop = true;
		if(Time.time - playTime < 1)
		{
			// delta is negative, so this moves the camera forward: a drop of 2 with curve value
			// 0.5 moves it 1 unit.
			transform.position -= transform.forward * stopCurve.Evaluate(Time.time - playTime) * delta;
		}
		else
		{
			playingStop = false;
		}
		
	}
}
