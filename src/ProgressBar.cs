using UnityEngine;

public class ProgressBar : MonoBehaviour {

	public UIFilledSprite background;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// The background fill runs opposite to the slider, so value 0.25 gives fill 0.75.
		background.fillAmount = 1f - gameObject.GetComponent<UISlider>().sliderValue;
	}
}
