/// <summary>
/// Plain holder for a player's email address and display name, both set by the constructor and
/// replaceable through properties.
/// </summary>
public class PlayerProfile
{
	private string emailAddress;
	private string displayName;

	public PlayerProfile (string emailAddress, string displayName)
	{
		this.emailAddress = emailAddress;
		this.displayName = displayName;
	}

	public string EmailAddress {
		get { return emailAddress; }
		set { emailAddress = value; }
	}

	public string DisplayName {
		get { return displayName; }
		set { displayName = value; }
	}
}
