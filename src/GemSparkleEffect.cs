using UnityEngine;

public class GemSparkleEffect : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Replays the particle burst every 0.5 seconds until StopEffect is called.
        InvokeRepeating("Sparkle", 0.1f, 0.5f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    protected void Sparkle()
    {
        gameObject.particleSystem.Play();
    }

    public void StopEffect()
    {
        CancelInvoke("Sparkle");
    }
}
