/*
 * Replays the task popup's entry animation. It hides the popup, rewinds and plays every tween on
 * it, then shows it again. Both public methods do the same steps.
 */
using UnityEngine;

public class TaskProgress : MonoBehaviour {

	public GameObject taskPopup;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShowCurrentTask() {
		taskPopup.SetActive(false);
		foreach (UITweener tween in taskPopup.GetComponents<UITweener>()) {
		    tween.Reset();
		    tween.Play(true);
		}
		taskPopup.SetActive(true);
	}

	public void ShowTask(string description) {
		taskPopup.SetActive(false);
		foreach (UITweener tween in taskPopup.GetComponents<UITweener>()) {
			tween.Reset();
			tween.Play(true);
		}
		taskPopup.SetActive(true);
	}
}
