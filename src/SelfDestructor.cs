/*
 * Destroys the object once its particle system's duration plus additionalDestructionDelay has
 * passed; looping or missing systems leave it alive.
 */
using UnityEngine;

public class SelfDestructor : MonoBehaviour {
	public float additionalDestructionDelay = 0;
	public ParticleSystem thisParticleSystem;
	
	// Use this for initialization
	void Start () {
		if(thisParticleSystem == null)
			thisParticleSystem = GetComponent<ParticleSystem>();
		
		if(thisParticleSystem!= null &&!thisParticleSystem.loop)
			Destroy(gameObject,thisParticleSystem.duration + additionalDestructionDelay);
	}
}
