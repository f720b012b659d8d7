/*
 * Each frame, places a crow flock at 60% of the screen height on the centre line, at a depth of
 * 0.6 times the camera-to-car distance. After FlytoCam is called, it instead eases toward the
 * camera.
 */
using UnityEngine;

public class CrowFlock : MonoBehaviour {

    private GameObject car;
    private bool flyingToCam;

	void Start () {
        // The car is looked up only once, here.
        car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
	}
	
	void Update () {
        if (flyingToCam) {
            // Leaving: the flock closes in on the camera until the power-up destroys it.
            transform.position = Vector3.Lerp(transform.position, Camera.main.transform.position, 2f * Time.deltaTime);
            return;
        }
        float z = (car.transform.position - Camera.main.transform.position).magnitude;

        // Example: with the car 100 units from the camera, the flock sits 60 units in front of it.
        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.6f, z * 0.6f));
	}

    public void FlytoCam(GameObject target) {
        flyingToCam = true;
    }
}
