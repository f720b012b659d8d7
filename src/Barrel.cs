/*
 * A bomb that rolls along the ground, directly away from the player's car, from wherever it is
 * placed, and explodes when it touches the car or an egg.
 */
using UnityEngine;

public class Barrel : Bomb {

	public float speed;

	private Vector3 rollDirection = Vector3.zero;

	protected override void InitBomb () {
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Aiming at a point 1000 units along rollDirection makes MoveTowards move a steady speed ×
		// deltaTime along that direction. If the location matched the car's x/z, normalizing gives
		// a zero vector and the barrel stays still.
		transform.position = Vector3.MoveTowards (transform.position, transform.position + rollDirection * 1000, speed * Time.deltaTime);
		// The visual spins speed/14 degrees each frame, so it turns faster when it rolls faster.
		visual.transform.Rotate (Vector3.right,speed/14);
	}

	public override bool SetLocation(Vector3 location) {
		base.SetLocation (location);
		GameObject car = TASingleton<GameStaticConfigurator>.Instance.GetCar ();
		rollDirection = new Vector3 (location.x, 0, location.z) - new Vector3(car.transform.position.x, 0, car.transform.position.z);
		rollDirection.Normalize ();
		transform.rotation = Quaternion.LookRotation (rollDirection);

		return true;
	}

	void OnTriggerEnter (Collider other) {
        if (other.tag == "general_car" || other.tag == "egg")
        {
            ExplodeNow();
        }
	}
}
