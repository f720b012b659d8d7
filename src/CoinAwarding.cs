/*
 * Turns a hit into either a random surprise pickup or a coin award. A coin award adds score and
 * coins and bursts pooled money pieces that fly to the car. GiveAward picks the path, while
 * GiveSurprise and GiveCoins do the spawning and bookkeeping.
 */
using UnityEngine;

public class CoinAwarding : MonoBehaviour
{
	public int award = 3;
	public int scoreIncrementPerCoin = 5;
	public float surprisePercentage = 0.03f;
	public float badSurprisePercentage = 0.2f;
	public GameObject coinBurst;
	public bool supportCombo = false;
	
	public void GiveAward(int multiplier)
	{
		// For example, multiplier 2, award 3 and level multiplier 1 give 6, or 12 with the coins
		// x2 powerup.
		int actualAward = multiplier * (award * TASingleton<LevelManager>.Instance.GetCoinsAwardMultiplier());
		
		// check if we have powerup 2x
		if (TASingleton<PUManager>.Instance.powerupCoinsX2.IsPowerupActive())
		{
			// we have 2x award
			actualAward *= 2;
		}
		
		// check if we can give surprise or regular award
		float surpriseChance = (TASingleton<DebugManager>.Instance.surpriseChance >= 0f ? TASingleton<DebugManager>.Instance.surpriseChance : surprisePercentage + TASingleton<UpgradeManager>.Instance.GetSurprisePercentageAddOn());
		// A surprise is considered only when powerups remain and both minimum times have passed.
		// It then happens on the tutorial, on the random roll or when the maximum gap is exceeded,
		// but only if this object is visible; otherwise coins are given.
		if (TASingleton<PUManager>.Instance.HasAvailablePowerups() && 
		    TASingleton<WaveManager>.Instance.TimeSinceWaveStart > TASingleton<PUManager>.Instance.minTimeBeforeFirstSurprise &&
		    TASingleton<PUManager>.Instance.GetTimeSinceLastSurpriseAward() > TASingleton<PUManager>.Instance.minTimeBetweenSurprises)
		{
			if (TASingleton<TutorialManager>.Instance.ShouldShowSurpriseTutorial() || 
				Random.value < surpriseChance ||
				TASingleton<PUManager>.Instance.GetTimeSinceLastSurpriseAward() > TASingleton<PUManager>.Instance.maxTimeBetweenSurprises)
			{
				if (Utility.IsVisible(transform, 0f))
				{
					GiveSurprise();
					return;
				}
			}
		}
		
		// not surprise - get normal coins
		GiveCoins(actualAward);
	}
	
	private void GiveSurprise()
	{
		TASingleton<PUManager>.Instance.SurpriseAwarded();
		// Random.Range with int bounds excludes the maximum, so with 4 available powerups the
		// health box is chosen 1 time in 4. The health box takes precedence over a bad surprise.
		bool shouldBeHealthBox = TASingleton<DebugManager>.Instance.forceSurprise == null && 
			TASingleton<PUManager>.Instance.powerupHealthBox.isAvailable && 
			Random.Range(0, TASingleton<PUManager>.Instance.GetAvailablePowerupCount()) == 0;
		bool shouldBeBad = TASingleton<PUManager>.Instance.GetAvailableBadPowerups() != 0 && Random.Range(0f, 1f) <= badSurprisePercentage;	
		GameObject prefab = shouldBeHealthBox ? TASingleton<PUManager>.Instance.healthBoxPrefab : (shouldBeBad ? TASingleton<PUManager>.Instance.badSurprisePrefab : TASingleton<PUManager>.Instance.surprisePrefab);
		
		// Surprises get no push when the level uses the front camera.
		float pushSpeed = TASingleton<LevelManager>.Instance.GetCurrentLevelProfile().useFrontCamera == true ? 0f : 100f;
		GameObject[] spawnedSurprise = Utility.Burst(prefab, 1, transform.position + Vector3.up * 10f, 5f, 10f, true, pushSpeed);
		Expirable expirable = spawnedSurprise[0].GetComponent<Expirable>();
		expirable.lifetime = 10f;
		expirable.expirationEnabled = true;
	}
	
	private void GiveCoins(int actualAward)
	{
		// raise score
		TASingleton<ScoreManager>.Instance.RaiseScore(scoreIncrementPerCoin * actualAward);
		TASingleton<CollectableManager>.Instance.incCollectable(CollectableManager.COIN, actualAward);
		
		// if this object is visible, play coins flying animation
		if (Utility.IsVisible(transform, 0f))
		{
			int coinsCount = 0;
			int billsCount = 0;
			int moneybagCount = 0;

			// The piece mix is only visual, and the amount credited is actualAward. For example,
			// 12 shows 1 coin and 2 bills, and 0 or less bursts nothing.
			if (actualAward <= 3)
			{
				coinsCount = actualAward;
			}
			else if (actualAward <= 8)
			{
				coinsCount = 2;
				billsCount = 1;
			}
			else if (actualAward <= 14)
			{
				coinsCount = 1;
				billsCount = 2;
			}
			else if (actualAward <= 20)
			{
				coinsCount = 2;
				moneybagCount = 1;
			}
			else if (actualAward <= 40)
			{
				coinsCount = 1;
				billsCount = 1;
				moneybagCount = 1;
			}
			else
			{
				coinsCount = 1;
				moneybagCount = 2;
			}
			if (moneybagCount > 0) BurstMoney(TASingleton<CollectableManager>.Instance.moneyBagPrefab, moneybagCount);
			if (billsCount > 0) BurstMoney(TASingleton<CollectableManager>.Instance.billsPrefab, billsCount);
			if (coinsCount > 0) BurstMoney(TASingleton<CollectableManager>.Instance.coinPrefab, coinsCount);
		}
	}

	private void BurstMoney(GameObject prefab, int amount)
	{
		Vector3 burstLocation = transform.position;
		
		for (int i = 0; i < amount; i++)
		{
			// Each piece comes from the pool by prefab name, and its expiry is switched off before
			// it starts flying to the car.
			GameObject burstcoin = GameServerProxy.getPoolManager().GetGameObject(prefab.name, burstLocation, 0, null, 0, 0);
			burstcoin.GetComponent<Expirable>().expirationEnabled = false;
			burstcoin.GetComponent<Coin>().FlyToCar();
		}
	}
}
