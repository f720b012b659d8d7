/*
 * Makes the renderer's material color pulse between its starting color and white for as long as
 * glowing is on.
 */
using UnityEngine;

public class ColGlower : MonoBehaviour {
	
	protected Color orig = Color.white;
	protected bool glow = true;
	
	public float duration = 1.0f;
	
	private Color colorEnd = Color.white;
	private Color colorStart = Color.white;
	
	void Start () {
		orig = renderer.material.color;
		colorStart = orig;
	}
	
	void Update()
	{
		if(glow) {
			// The two ends swap only on a frame where the color equals colorEnd exactly.
			if(renderer.material.color == colorEnd){
				Color c = colorEnd;
				colorEnd = colorStart;
				colorStart = c;
			} else {
				// PingPong makes the mix rise from 0 to 1 and back; with a duration of 1, one full
				// cycle takes 2 seconds.
				float lerp = Mathf.PingPong(Time.time, duration) / duration;
				renderer.material.color = Color.Lerp(colorStart, colorEnd, lerp);
			}
		}
	}

	public void Glow()
	{
		glow = true;
	}
		
	public void UnGlow()
	{
		// Turning the glow off leaves the material at whatever color it had in that frame.
		glow = false;
	}
}
