/*
 * MonoBehaviour whose Start, Update and OnBecameVisible callbacks do nothing.
 */
using UnityEngine;

public class RoadAligner : MonoBehaviour {
	void Start () {
	
	}
	
	void Update () {
	
	}

    void OnBecameVisible()
    {
    }
}
