/*
 * Holds a target object reference and scales itself uniformly through SetSize.
 */
using UnityEngine;

public class CrossHair : MonoBehaviour {
	
	public GameObject targetObject;
	
	void Start () {
		
	}
	
	void Update () {
		
	}
	
	public void SetSize(float size)
	{
		gameObject.transform.localScale = Vector3.one * size;
	}
}
