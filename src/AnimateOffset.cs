/*
 * Scrolls the renderer's main texture horizontally by 0.025 every delay seconds, wrapping back to
 * 0 at 1. The loop restarts on each enable.
 */
using UnityEngine;
using System.Collections;

public class AnimateOffset : MonoBehaviour {
	
	private float pos;
	public float delay = 0.1f;
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	void OnEnable () {
		StopAllCoroutines();
		StartCoroutine(Animate());
	}
	
	IEnumerator Animate() {
		while (enabled==true) {
			renderer.material.SetTextureOffset("_MainTex", new Vector2(pos, 0));
			pos += 0.025f;
			// Wrapping at 1.0 keeps the offset within one texture repeat, giving 40 steps per
			// cycle.
			if (pos >= 1.0f) pos = 0.0f;
			yield return new WaitForSeconds(delay);
		}
	}
}
