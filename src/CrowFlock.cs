using UnityEngine;

public class CrowFlock : MonoBehaviour {

    private GameObject car;

	void Start () {
        car = TASingleton<GameStaticConfigurator>.Instance.GetCar();
	}
	
	void Update () {
        // Places the flock at 60% of the camera-to-car distance, centred and a bit above the
        // middle of the view.
        float z = (car.transform.position - Camera.main.transform.position).magnitude;

        transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.6f, z * 0.6f));
	}
}
