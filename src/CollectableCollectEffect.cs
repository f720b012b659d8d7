/*
 * Moves a collection effect toward the car each frame and destroys it when it touches a collider
 * named "Car".
 */
using UnityEngine;

public class CollectableCollectEffect : MonoBehaviour {
	
	private GameObject car = null;
	
	private float dist = 1.0f;
	
	void Start () {
		car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
		dist = (car.transform.position - transform.position).magnitude;
	}
	
	void Update () {
		// The end point sits 20 units behind the car along z, and the move follows it as the car
		// drives.
		Vector3 endPos = new Vector3(car.transform.position.x, car.transform.position.y, car.transform.position.z - 20f);
		// The step is 2·deltaTime of the remaining arc, so the effect slows as it gets close.
		transform.position = Vector3.Slerp(transform.position, endPos, Time.deltaTime*2f);
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.name == "Car"){
			Destroy(this.gameObject);
		}
	}
}
