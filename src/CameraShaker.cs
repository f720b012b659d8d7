/*
 * Shake records the current local pose and sets a shake intensity and decay. A coroutine started
 * in Start then loops at random intervals of up to 0.1 seconds. While intensity is positive, it
 * offsets position inside a sphere of that radius around the recorded pose and nudges each
 * rotation quaternion component. Otherwise it resets to zero position and identity rotation.
 */
using UnityEngine;
using System.Collections;

public class CameraShaker : MonoBehaviour {
	
	private Vector3 originPosition;
	private Quaternion originRotation;
	public float shake_decay;
	public float shake_intensity;
	
	void Start () {
		StartCoroutine(ShakeMe());
	}
	
	IEnumerator ShakeMe() {
		while (this!=null) {
			if (shake_intensity > 0) {
				transform.localPosition = originPosition + Random.insideUnitSphere * shake_intensity;
				transform.localRotation = new Quaternion(originRotation.x + Random.Range(-shake_intensity, shake_intensity) * .001f,
					originRotation.y + Random.Range(-shake_intensity, shake_intensity) * .001f,
					originRotation.z + Random.Range(-shake_intensity, shake_intensity) * .001f,
					originRotation.w + Random.Range(-shake_intensity, shake_intensity) * .001f);
				// Decay is scaled to a 60 fps frame, so with decay 0.5 intensity drops by about
				// 0.5 per sixtieth of a second.
				shake_intensity -= shake_decay * (Time.deltaTime * 60);
			} else {
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
			}
			yield return new WaitForSeconds(Random.Range(0, .1f));
		}
	}
	
	public void Shake(float _shake_decay, float _shake_intensity) {
		shake_decay = _shake_decay;
		shake_intensity = _shake_intensity;
		originPosition = transform.localPosition;
		originRotation = transform.localRotation;
	}
}
