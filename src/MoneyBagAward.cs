using UnityEngine;

/// <summary>
/// Coin pickup: same rise-and-fade timing as the heart, rising 0.25 units per second, fading from
/// 0.5 s and destroyed at 1.5 s.
/// </summary>
public class MoneyBagAward : MonoBehaviour {
	
	private bool active;
	private GameObject bag;
	private float startTime;
	
	// Set from inspector (same as initial color unless altered)
	public Color initialColor;
	/// <summary>
	/// Zero or less leaves the award uncapped.
	/// </summary>
	public int maxCoinAward = 0; // so that coins don't go villain level high for skyscrapers
	
	// Use this for initialization
	void Awake () {
		bag = gameObject.FindChild ("Bag");
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(active) {		
			float lerpOutSpeed = 0.25f;
			transform.position += Vector3.up*lerpOutSpeed*Time.deltaTime;
			
			if(Time.time - startTime > 0.5f) {
				Color temp = bag.renderer.material.color;
				temp.a = Mathf.MoveTowards(temp.a, 0.0f, 2.0f*Time.deltaTime);
				bag.renderer.material.color = temp;
			}
		}
	}
	
	public void GiveAward(int coinAmount, int scorePoints) {
		// Calculate amount
		int actualCoinAmount = coinAmount * TASingleton<LevelManager>.Instance.GetCoinsAwardMultiplier();
		if(TASingleton<PUManager>.Instance.powerupCoinsX2.IsPowerupActive()){
			actualCoinAmount *= 2;
		}

		// The cap is applied after the level multiplier and the doubling powerup, so neither can
		// push the award above it.
		if(maxCoinAward > 0){
			actualCoinAmount = Mathf.Min(actualCoinAmount, maxCoinAward); 
		}

		// Award
		TASingleton<GUIProxy>.Instance.CreateShortMessage("+"+actualCoinAmount+" "+Localization.Localize("general_coins"), transform.position);
		// Score points are not multiplied or capped, only coins.
		TASingleton<ScoreManager>.Instance.RaiseScore(scorePoints);
		TASingleton<CollectableManager>.Instance.incCollectable("Coin", actualCoinAmount);
		
		
		// UI Effects
		bag.renderer.material.color = initialColor;
		active = true;
		startTime = Time.time;
		TASingleton<GameManager>.Instance.WaitAndKill(gameObject, 1.5f);
	}
}
