/*
 * Keeps the current player's profile (email, display name, first name and picture) in one object
 * that survives scene loads. Changes to the picture, first name or display name raise
 * OnProfileChanged, while setting the email does not; when GameSettings asks for static profile
 * data, Start fills in fixed test values, and FlushToFileAsString writes the email and display
 * name in a line-based key=value format.
 */
using UnityEngine;
using System;
public class ProfileManager : TASingleton<ProfileManager> {
	private string firstName;

	/// <summary>
	/// Starts as an empty handler, so the setters can invoke it before anyone subscribes.
	/// </summary>
	public static Action OnProfileChanged = () => { };
	
	protected static bool created = false;

	private string emailAddress;
	private string displayName;
	private Texture2D picture;
	
	public Texture2D GetPicture() {
		return picture;
	}

	public void SetPicture (Texture2D picture) {
		this.picture = picture;
		OnProfileChanged ();
	}

	public string GetFirstName() {
		return firstName;
	}

	public string GetFirstNameOrName() {
		// Falls back to the display name when the first name is null or empty.
		return !string.IsNullOrEmpty (firstName)
			? firstName
			: displayName;
	}

	public void SetFirstName (string firstName) {
		this.firstName = firstName;
		OnProfileChanged ();
	}
	
	void Awake () {
		// The static flag keeps the first instance and destroys any later copy, so only one
		// survives across scenes.
		if (!created) {
			DontDestroyOnLoad (this.gameObject);
			created = true;
		} else {
			Destroy (this.gameObject);
		}
	}

	public String GetEmailAddress() {
		return emailAddress;
	}
	
	public String GetDisplayName()
	{
		return displayName;
	}
	
	public void setEmailAddress(string _emailAddress)
	{
		emailAddress = _emailAddress;
	}
	
	public void setDisplayName(string _displayName)
	{
		displayName = _displayName;
		OnProfileChanged ();
	}
	
	// Use this for initialization
	void Start () {
		if (TASingleton<GameSettings>.Instance.StaticProfileData == true)
		{
			Load ();
		}
	}

	// Update is called once per frame
	void Update () {
		
	}
	
	protected void Load ()
	{
		if (TASingleton<GameSettings>.Instance.StaticProfileData == true)
		{
			emailAddress="tester@mail.example";
			displayName="Testy The Tester";
		}
	}
	
	public override string ToString ()
	{
		string s = "Email: " + emailAddress + "\n Display Name: " + displayName;
		return s;
	}
	
		public void FlushToFileAsString (System.IO.TextWriter output)
		{
			output.Write("#Profile#");
			output.WriteLine();
			
			// Email Address
			output.Write(":");
			output.Write("emailAddress");
			output.Write("=");
			if (emailAddress!=null) { output.Write(emailAddress); };
			output.Write(":");
			output.WriteLine();
			
			// Display Name
			output.Write(":");
			output.Write("displayName");
			output.Write("=");
			if (displayName!=null) { output.Write(displayName); };
			output.Write(":");
			output.WriteLine();
		}
}
