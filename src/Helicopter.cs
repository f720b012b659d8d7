using UnityEngine;
using System.Linq.Expressions;

/// <summary>
/// Plays the two fire particle systems; the car reference is taken from the configurator when this
/// object wakes.
/// </summary>
public class Helicopter : MonoBehaviour {
	private Car car;
	public Vector3 cameraOffset;
	
	private GameObject leftFire;
	private GameObject rightFire;
	
	// Use this for initialization
	void Awake () {
		car = TASingleton<GameStaticConfigurator>.Instance.GetCar().GetComponent<Car>();
		leftFire = gameObject.FindChild("LeftFire");
		rightFire = gameObject.FindChild ("RightFire");
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void Fire() {
		leftFire.particleSystem.Play();
		rightFire.particleSystem.Play();
	}
	
	private void StopFire() {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
