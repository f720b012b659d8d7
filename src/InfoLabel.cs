/*
 * Shows a status line built from the connection state, the server IP and whether profile data is
 * static ("NO DB") or live ("LIVE DB"). The line is rebuilt every frame.
 */
using UnityEngine;

public class InfoLabel : MonoBehaviour {

	private UILabel uiLabel;
	
	private string status;
	
	// Use this for initialization
	void Start () {
		uiLabel = GetComponent<UILabel>();
		// The status starts as connecting only if the director is still not ready. A later
		// On_SystemReady event updates it.
		if(TASingleton<GameDirector>.Instance.getGameState() == GameState.GameNotReady)
		{
			status = "Trying to connect";
		}
		else
		{
			status = "Connectted to";
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(TASingleton<GameSettings>.Instance.StaticProfileData)
		{
			uiLabel.text = status + " " + TASingleton<GameSettings>.Instance.ServerIP+" NO DB";
		}
		else
		{
			uiLabel.text = status + " " + TASingleton<GameSettings>.Instance.ServerIP+" LIVE DB";
		}
	}
	
	// Listen for the system ready event
	public void On_SystemReady()
	{
		status = "Connectted to";
	}
	
	void OnEnable()
	{
		// Subscribed while enabled, so the status can change at runtime.
		NetworkInterface.On_SystemReady += On_SystemReady;
	}
	
	void OnDisable()
	{
		NetworkInterface.On_SystemReady -= On_SystemReady;
	}
	
	void OnDestroy()
	{
		// Remove the handlers
		NetworkInterface.On_SystemReady -= On_SystemReady;
	}
}
