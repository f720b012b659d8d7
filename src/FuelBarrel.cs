/*
 * A fuel pickup that eases toward a point 20 units behind the car on Z each frame while spinning
 * at a random rate of up to one turn per second either way. KillMe plays the drip sound and
 * destroys the barrel once the clip has finished.
 */
using System;
using UnityEngine;

public class FuelBarrel : MonoBehaviour {
    public float fuelAmount = 0.05f; // one fuel barell yay!
    public AudioSource dripSound;

    private GameObject car;
    
    private float rotationSpeed;
    
    private void Awake() {
        car = GameObject.Find("Car");
    }
    
    private void Start ()
    {
        rotationSpeed = Mathf.Deg2Rad * UnityEngine.Random.Range (-360f, 360f);
        transform.localEulerAngles = new Vector3(-90, 0, 0);
    }

    private void Update() {
        Vector3 targetPos = new Vector3( car.transform.position.x, car.transform.position.y, car.transform.position.z - 20 );
        // A Slerp step of 2·deltaTime closes a fixed share of the gap each frame, about 3% at 60
        // fps.
        transform.position = Vector3.Slerp( transform.position, targetPos, Time.deltaTime * 2 );
        transform.RotateAroundLocal(Vector3.up, rotationSpeed * Time.deltaTime);
    }

    public void KillMe() {
        dripSound.Play();
        UnityEngine.Object.Destroy(gameObject, dripSound.clip.length);    
    }
}
