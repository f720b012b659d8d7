using UnityEngine;

/// <summary>
/// Moves the carousel to a target so a jump takes about animationTime.
/// </summary>
public class SelectionAnchor : MonoBehaviour {

	//The position that the anchor should reach
	public Vector3 targetPosition;
	//How much time the animation should take
	public float animationTime = 0.5f;
	//The speed to reach the target
	float speed = 10;
	
	// Use this for initialization
	void Start () {
		targetPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {	
		transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * speed);
	}
	
	public void MoveTo(Vector3 targetPosition) {
		this.targetPosition = targetPosition;
		// Speed is set so the move takes animationTime; e.g. 10 units in 0.5 s gives 20. It never
		// drops below 10, so short moves finish sooner.
		speed = Vector3.Distance(targetPosition, transform.position) / animationTime;
		speed = Mathf.Max(speed, 10);
	}
}
