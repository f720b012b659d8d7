/*
 * Animates local scale between the scale captured in Awake and scaleInGroundView over two seconds,
 * only when changeScaleInGroundView is set. Any running change is stopped first so that two
 * coroutines never compete.
 */
using System.Collections;
using UnityEngine;

public class CarScaleController : MonoBehaviour {
	
	public bool changeScaleInGroundView = false;
	public Vector3 scaleInGroundView;
	
	private Vector3 defaultScale;
	private Coroutine scaleRoutine;
	
	void Awake() {
		defaultScale = transform.localScale;
	}
	
	public void SwitchToGroundView()
	{
		if(changeScaleInGroundView)
		{
			if(scaleRoutine != null) StopCoroutine(scaleRoutine);
			scaleRoutine = StartCoroutine(ChangeScale(scaleInGroundView, 2f));
		}

	}
	
	public void SwitchToDefaultView()
	{
		if(changeScaleInGroundView)
		{
			if(scaleRoutine != null) StopCoroutine(scaleRoutine);
			scaleRoutine = StartCoroutine(ChangeScale(defaultScale, 2f));
		}
	}
	
	/// <summary>
	/// Speed is fixed from the starting distance, so the change takes the given duration;
	/// MoveTowards lands exactly on the target, which ends the loop.
	/// </summary>
	IEnumerator ChangeScale(Vector3 toScale, float duration) 
	{
		float distance = Vector3.Distance(transform.localScale, toScale);
		Transform t = transform;
		float speed = distance / duration;
		while (transform.localScale != toScale) {
			transform.localScale = Vector3.MoveTowards(transform.localScale, toScale, speed * Time.deltaTime);
	        yield return false; 
		}
	}
}
