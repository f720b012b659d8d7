using UnityEngine;

/// <summary>
/// Provides the bounce sound; its update callbacks are empty.
/// </summary>
public class EggBounce : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Plays the bounce sound on the shared sound manager.
	/// </summary>
	public void PlayBounceSound() {
		TASingleton<SoundManager>.Instance.bounceSound.Play ();
	}
}
