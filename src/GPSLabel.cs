using UnityEngine;

/// <summary>
/// Mirrors the location manager's state into the label every frame; the status field is not read.
/// </summary>
public class GPSLabel : MonoBehaviour {

	private UILabel uiLabel;
	
	private string status;
	
	// Use this for initialization
	void Start () {
		uiLabel = GetComponent<UILabel>();
		if(TASingleton<GameDirector>.Instance.getGameState() == GameState.GameNotReady)
		{
			status = TASingleton<LocationManager>.Instance.GetState();
		}
		else
		{
			status = "Connectted to";
		}
	}
	
	// Update is called once per frame
	void Update () {
		uiLabel.text = TASingleton<LocationManager>.Instance.GetState();
	}
}
