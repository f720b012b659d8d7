/*
 * Each frame drops the marker to the car's height and stores in angle the yaw, in degrees from 0
 * up to 360, of the direction from the car to the marker.
 */
using UnityEngine;

public class HidingObjectMarker : MonoBehaviour
{
    public float angle;
    private Transform car;

    void Awake()
    {
        car = TASingleton<GameStaticConfigurator>.Instance.GetCar().transform;
    }

    void Update()
    {
        transform.position = new Vector3(transform.position.x, car.position.y, transform.position.z);
        angle = Quaternion.LookRotation(transform.position - car.transform.position).eulerAngles.y;
    }
}
