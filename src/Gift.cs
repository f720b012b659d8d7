#define HTTP

using UnityEngine;

/// <summary>
/// Base record of a gift sent from one player to another.
/// </summary>
public abstract class Gift
{
	public string from;  // facebook id
    public string fromDisplayName;  // backup display name if we don't have their first name
	public string to;    // facebook id
	public string giftName; // reference to the PUObject object 
}
