/*
 * Spins a car wheel at the current speed and, for front wheels on a moving object, steers it
 * toward the movement direction. Awake wraps the wheel in a new container object so steering turns
 * the container while spinning turns the wheel. Speed comes from a Moveable found on the wheel or
 * its parents; without one, it comes from the Car script while the car is driving.
 */
using UnityEngine;

public class wheel : MonoBehaviour {
	
	public bool isFront;
	private Moveable moveable;

	private Transform parent;
	public Vector3 rotationVector = Vector3.right;
	public Vector3 turningVector = Vector3.up;
	/// <summary>
	/// Assigned nowhere in the code; turningVector is what steering uses.
	/// </summary>
	private Vector3 turningVect;

    private Car carScript;

    public ParticleSystem tireSmoke;
    public ParticleSystem tireSmokeInstance;

	// Use this for initialization
	void Awake() {
        // wrap the wheel in an empty object
        GameObject wheelTransform = new GameObject();
        // The container takes the wheel's local position, rotation and scale, and the wheel sits
        // at its origin, so the wheel looks the same.
        wheelTransform.transform.parent = transform.parent.transform;
        wheelTransform.name = "wheelCont";
        wheelTransform.transform.localPosition = transform.localPosition;
        wheelTransform.transform.localRotation = transform.localRotation;
        wheelTransform.transform.localScale = transform.localScale;
        transform.parent = wheelTransform.transform;
        transform.localPosition = Vector3.zero;

        if (tireSmoke != null)
        {
            if (tireSmokeInstance == null)
            {
                // A smoke instance is created as a child of the wheel only if none was assigned,
                // and it starts with emission off.
                GameObject tiresmokeObject = Utility.NewInstance(tireSmoke.gameObject, transform.position);
                tiresmokeObject.transform.parent = transform;
                tireSmokeInstance = tiresmokeObject.particleSystem;
            }
            tireSmokeInstance.enableEmission = false;

        }
        moveable = Utility.FindComponentIncludingParents<Moveable>(gameObject);
		// This is the new container, the transform that front-wheel steering rotates.
		parent = transform.parent;
	}

    private void Start()
    {
        var car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
        if (car != null)
        {
            carScript = car.GetComponent<Car>();
        }
    }

	// Update is called once per frame
	void Update () {
        if (moveable != null) 
		{
			if(moveable.state == MoveableState.MOVING)
			{
				RotateWheel(gameObject, moveable.GetSpeed(), rotationVector);

				// The steering angle is 3.5 times the signed yaw gap between the offset container
				// and the movement angle; an 8 degree gap gives 28.
				float offset = (3.5f * Mathf.DeltaAngle(moveable.offsetContainer.transform.rotation.eulerAngles.y,moveable.GetCurrentMovementAngle()));

				// The angle is clamped to ±35, so a 12 degree gap (42) steers at 35.
				if (offset > 35f) {
					offset = 35f;	
				}
				if (offset < -35f) {
					offset = -35f;	
				}
				
				if(isFront)
				{
					// The container moves toward the steering angle at a rate scaled by speed, so
					// a faster object turns its wheels quicker.
					parent.localRotation = Quaternion.Slerp(parent.localRotation, Quaternion.Euler(turningVector * offset), Time.deltaTime * moveable.GetSpeed());
				}
			}

		}
        else if (carScript != null && carScript.carState == CarStateEnum.DRIVING)
        {
            RotateWheel(gameObject, carScript.actualSpeed, rotationVector);
        }
	}

    public static void RotateWheel(GameObject wheel, float carSpeed, Vector3 rotationVect)
	{
        // The spin rate is speed × 12 degrees per second, so a speed of 10 turns the wheel 120
        // degrees a second.
        wheel.transform.Rotate(rotationVect, carSpeed * Time.deltaTime * 12);
	}

}
