using System.Collections;

/// <summary>
/// Carries the parts of a player update; each setter also raises the matching flag, and flags are
/// never cleared.
/// </summary>
public class PlayerStatsNetworkTransform
{
	private bool uProfile = false;
	private bool uBalance = false;
	private bool uPowerup = false;
	private bool uTasks   = false;
	
	private Balance balance;
	private PlayerProfile player;
	private Task task;
	private ArrayList inventoryItems;
	/// <summary>
	/// Defaults to the enum's zero value until SetBalanceUpdateMode is called.
	/// </summary>
	private BalanceUpdateMode balanceUpdateMode;
	
	public PlayerStatsNetworkTransform()
	{
	}
	
	/**
	 * Returns true if it contains updated player profile
	 */
	public bool IsProfileUpdate() {
		return uProfile;
	}
	
	/**
	 * Returns true if profile contains updated player balance
	 */
	public bool IsBalanceUpdate() {
		return uBalance;
	}
	
	/**
	 * Returns balance
	 */
	public Balance GetBalance() {
		return balance;
	}
	
	/**
	 * Returns player profile
	 */
	public PlayerProfile GetProfile() {
		return player;
	}
	
	/**
	 * Sets the balance
	 */
	public void SetBalance(Balance balance) {
		this.balance = balance;
		this.uBalance = true;
	}
	
	/**
	 * Sets the player profile
	 */
	public void SetPlayerProfile(PlayerProfile player) {
		this.player = player;
		this.uProfile = true;
	}
	
	/**
	 * Sets the task for server
	 */
	public void SetTask(Task task) {
		this.task = task;
		this.uTasks = true;
	}
	
	public void SetBalanceUpdateMode(BalanceUpdateMode balanceUpdateMode)
	{
		this.balanceUpdateMode = balanceUpdateMode;
	}
		
	public BalanceUpdateMode GetBalanceUpdateMode() 
	{
		return balanceUpdateMode;
	}
	
	public void SetInventoryItems(ArrayList items) {
		inventoryItems = items;
		uPowerup = true;
	}
}
