/*
 * Advances the assigned emitter by ten seconds of simulation on start.
 */
using UnityEngine;

public class EmitterWarmup : MonoBehaviour {
	
	public ParticleEmitter emitter;
	
	void Start () {
		emitter.Simulate(10);
	}
	
	void Update () {
		
	}
	
}
