/*
 * Closes the linked dialog when clicked, then runs an optional action.
 */
using System;

using UnityEngine;

public class DialogCloseButton : MonoBehaviour {

    public GUIDialog dialog = null;
	public Action closeAction = null;

    void Start() {
    }

    void Update() {
    }

    void OnClick() {
        // Clicks do nothing unless a dialog is linked and currently active, so closeAction only
        // runs after an actual close.
        if (dialog != null && dialog.gameObject.activeSelf) {
            dialog.CloseDialog();

			if (closeAction != null)
	        	closeAction();
        }
    }
}
