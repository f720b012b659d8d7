using UnityEngine;

/// <summary>
/// Explosion effect; DamagePrec is only declared here and nothing in this class reads it.
/// </summary>
public class GeneralExplosion : GenericEffect {
	
	public int DamagePrec = 0;
	// Use this for initialization
	void Awake () {
		// Set in Awake so the one-second lifetime is in place before the base effect starts
		// counting.
		eliminationDuration = 1; 
	}
	
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
	
	}
}
