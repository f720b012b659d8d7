/*
 * Drives a loading overlay that survives scene loads. Its UITweener plays forward to show the
 * overlay and backward to hide it, after which the overlay destroys itself. Other methods toggle
 * its label, icon, image and dimmer children by name.
 */
using UnityEngine;
using System.Collections;

public class LoadingAnimation : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad(gameObject);
	}
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Returns the tween duration so a caller can wait for the show to finish.
	/// </summary>
	public float AnimateStart()
	{
		GetComponent<UITweener>().Play(true);
		return GetComponent<UITweener>().duration;
	}
	
	public IEnumerator UnLoadAnimate()
	{
		yield return new WaitForEndOfFrame();
		GetComponent<UITweener>().Play(false);
		yield return new WaitForSeconds(GetComponent<UITweener>().duration);
		// Unity reports destroyed objects as null, so this skips Destroy if the overlay was
		// removed during the wait.
		if(this != null && gameObject != null)
		{
			Destroy(gameObject);
		}
	}
	
	public void SetMessage(string message)
	{
		gameObject.FindChild("LoadingLabel").GetComponent<UILabel>().text = message;
	}
	
	public void SetIconVisible(bool visible)
	{
		gameObject.FindChild("LoadingIcon").SetActive(visible);
	}
	
	public void SetAnimationEnabled(bool enabled)
	{
		gameObject.FindChild("LoadingImage").gameObject.SetActive(enabled);
	}
	
	public void SetDimmerEnabled(bool enabled)
	{
		gameObject.FindChild("Dimmer").gameObject.SetActive(enabled);
	}

}
