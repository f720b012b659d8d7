using UnityEngine;

/// <summary>
/// Shows a greeting with the player's display name once the profile has loaded.
/// </summary>
public class CurrentUser : MonoBehaviour {

	private UILabel uiLabel;

	static string prefix = "Hello ";
	
	// Use this for initialization
	void Start () {
		uiLabel = GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// The label stays at its scene text until PlayerController raises the profile-loaded event.
	/// </summary>
	public void On_PlProfLoadComplete()
	{
		uiLabel.text = prefix + TASingleton<ProfileManager>.Instance.GetDisplayName();
	}
	
	// Listen to PlayerController
	void OnEnable()
	{
		PlayerController.On_PlProfLoadComplete += On_PlProfLoadComplete;
	}
	
	void OnDisable()
	{
		PlayerController.On_PlProfLoadComplete -= On_PlProfLoadComplete;
	}
	
	void OnDestroy()
	{
		// Remove the handlers
		PlayerController.On_PlProfLoadComplete -= On_PlProfLoadComplete;
	}
}
