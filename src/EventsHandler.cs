/*
 * Empty component; its Start and Update hooks do nothing.
 */
using UnityEngine;

public class EventsHandler : MonoBehaviour {
	void Start () {
	}
	
	void Update () {
	
	}
}
