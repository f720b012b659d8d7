using UnityEngine;
using System.Collections;

/// <summary>
/// Holds running totals and pick-up counts per collectable name, rebuilt on each Reset.
/// </summary>
public class CollectableManager : TASingleton<CollectableManager> 
{
    public const string COIN = "Coin";
	public const string DISTANCE = "DISTANCE";
	
	private Hashtable collectableCurrency;
	private Hashtable collectable;
	
	public GameObject coinPrefab;
	public GameObject billsPrefab;
	public GameObject moneyBagPrefab;
	
	private float lastCollectionTime = 0f;
	
	// Persistency
	protected static bool created = false;
	
	void Awake ()
	{   
		if(!created) {   
			created = true;
		}
		else {
			Destroy(gameObject);
		}
	}	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		this.collectableCurrency = new Hashtable();
		this.collectable = new Hashtable();
    }

	public void Init4GameScene ()
	{
		Reset();
	}
	
	// this function should be called to add new elements to the collectionItem.
	public void registerColletable(string element, int startval = 0) {
		if (!this.collectableCurrency.ContainsKey(element)) {
			this.collectableCurrency.Add(element, startval);
			// The item count always starts at 0, whatever startval is.
			this.collectable.Add(element, 0);
		}
	}
	
	public void Collect (CollectableItem item)
	{
		// In a certain time period, only collect one item at a time.

		float nowTime = Time.time;
		float regulateItemCollectionInterval = 0.02f;
		// Pick-ups are spaced at least 0.02 s apart; a later one is scheduled for the next free
		// slot.
		if (nowTime > lastCollectionTime + regulateItemCollectionInterval)
		{
			// can collect it right away
			item.Collect();
			lastCollectionTime = nowTime;
		} 
		else
		{
			// need to delay collection
			float deltaTime = lastCollectionTime + regulateItemCollectionInterval - nowTime;
			item.Invoke("Collect", deltaTime);
			// Disabling the collider stops the same item being hit again before its delayed
			// Collect runs.
			item.collider.enabled = false;	// don't let car pass the item before collection
			lastCollectionTime = nowTime + deltaTime;
		}
	}
	
	/// <summary>
	/// Adds to the amount of the named collectable and counts one more collected item
	/// </summary>
	/// <param name="name"></param>
	/// <param name="addon"></param>
	public void incCollectable(string name, int addon) { 
		// Throws for a name that was never registered, since the cast meets a missing entry.
		int current = (int)this.collectableCurrency[name];
		current += addon;
		this.collectableCurrency[name] = current;
		int ccount  = (int)this.collectable[name];
		ccount+= 1;
		this.collectable[name] = ccount;
		
		RaiseEvent(name);
	}	
	
	/// <summary>
	/// Gets the collected amount of the named collectable
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
	public int getCollectable(string name) {
		if (this.collectableCurrency.ContainsKey(name)) {
			return (int)this.collectableCurrency[name];
		}
		return 0;
	}
	
	public int getCollectableItems(string name) {
		if (this.collectable.ContainsKey(name)) {
			return (int)this.collectable[name];
		}
		return 0;
	}
	
	/// <summary>
	/// Reads the key "GemBlue.2", which Reset never registers, so this stays 0 unless something
	/// registers that key.
	/// </summary>
	public int getTotalDiamonds () {
		return getCollectable("GemBlue.2");	
	}
	
	public int getTotalCoins () {
		return getCollectable(COIN);	
	}
	
	public int getTotalDistance () {
		return getCollectable(DISTANCE);	
	}
	
	/// <summary>
	/// Resets all collectables to their initial state
	/// </summary>
	public void Reset() {
		// New tables are made instead of clearing, so everything registered earlier is dropped and
		// only COIN and DISTANCE return.
		this.collectableCurrency = new Hashtable();
		this.collectable = new Hashtable();
		
		registerColletable(COIN, 0);
		registerColletable(DISTANCE, 0);
		// Only the coin change is raised, so listeners refresh the coin display after a reset.
		RaiseEvent(COIN);
	}
	
	public override string ToString() {
		string outstr = "Collecatbles: \n";
		foreach (string key in this.collectableCurrency.Keys){
			outstr += "# "+key+" = "+this.collectableCurrency[key];		
		}
		return outstr;
	}
	
	protected void RaiseEvent(string collectable)
	{
		switch(collectable)
		{
		case COIN:
			RaiseEvent(StateChangeType.CoinChange);
			break;
		// Gem keys all raise the same GemChange event; other names raise nothing.
		case "DiamondGreen":
            RaiseEvent(StateChangeType.GemChange);
			break;
		case "DiamondRed":
            RaiseEvent(StateChangeType.GemChange);
			break;
		case "DiamondBlue":
			RaiseEvent(StateChangeType.GemChange);
			break;
		default:
			break;
		}
	}
	
	protected void RaiseEvent(StateChangeType change)
	{
		TASingleton<StateChangeEventManager>.Instance.RaiseEvent(change);
	}
	
    public void RunAfterRestartGameScene()
    {
        Reset();
    }
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void OnDestroy()
    {
    } 
}
