using UnityEngine;

public class CoinSparkle : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // A random delay of 0 to 1 second keeps sparkles on coins spawned together from flashing
        // in step.
        this.particleSystem.startDelay = Random.value;
        this.particleSystem.Play();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
