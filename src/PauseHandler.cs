/*
 * Pauses by setting timeScale to 0 and resumes by setting it back to 1. A pause dialog is shown or
 * closed with it.
 */
using UnityEngine;

public class PauseHandler : MonoBehaviour {
	public bool pause;
	public GUIDialog dialog;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public bool CanPause() {
		return !dialog.gameObject.activeSelf;
	}
	
	public void Pause(bool showDialog = true) {
		Time.timeScale = 0f;
		// Audio is paused only when the dialog is shown. Resume always unpauses audio.
		if (showDialog) {
			AudioListener.pause = true;
		}
		pause = true;
		if ( showDialog ) {
			dialog.ShowDialog();
		}
	}
	
	public void Resume(bool closeDialog = true) {
		Time.timeScale = 1f;
		if (AudioListener.pause) {
			AudioListener.pause = false;
		}
		if ( closeDialog ) {
			dialog.CloseDialog();
		}
		pause = false;
	}
	
	public void TogglePause() {
		if (!pause) {
			Pause();
		} else {
			Resume();
		}
	}
}
