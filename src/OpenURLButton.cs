/*
 * Opens the configured url when NGUI sends OnClick.
 */
using UnityEngine;

public class OpenURLButton : MonoBehaviour {
	public string url;

	void OnClick () {
		Application.OpenURL(url);
	}
}
