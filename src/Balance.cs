/// <summary>
/// Holds one player's running totals as plain mutable values: earned coins and gems, score,
/// distance, enemies killed, coins and gems bought, and real money spent as a float. Each property
/// reads or writes its backing field directly with no checks, so negative values are stored as
/// given; the eight-argument constructor fills every field through the setters, and the empty
/// constructor leaves each at zero.
/// </summary>
public class Balance
{
	private int coins;
	private int gems;
	private int score;
	private int enemiesKilled;
	private int distance;
	private int purchasedCoins;
	private int purchasedGems;
	private float realMoneySpent;

	public Balance ()
	{
	}

	public Balance (int coins, int gems, int score, int distance, int enemiesKilled, int purchasedCoins, int purchasedGems, float realMoneySpent)
	{
		Coins = coins;
		Gems = gems;
		Score = score;
		Distance = distance;
		EnemiesKilled = enemiesKilled;
		PurchasedCoins = purchasedCoins;
		PurchasedGems = purchasedGems;
		RealMoneySpent = realMoneySpent;
	}

	public int Coins {
		get { return coins; }
		set { coins = value; }
	}

	public int PurchasedCoins {
		get { return purchasedCoins; }
		set { purchasedCoins = value; }
	}

	public float RealMoneySpent {
		get { return realMoneySpent; }
		set { realMoneySpent = value; }
	}

	public int PurchasedGems {
		get { return purchasedGems; }
		set { purchasedGems = value; }
	}

	public int Gems {
		get { return gems; }
		set { gems = value; }
	}

	public int Score {
		get { return score; }
		set { score = value; }
	}

	public int EnemiesKilled {
		get { return enemiesKilled; }
		set { enemiesKilled = value; }
	}

	public int Distance {
		get { return distance; }
		set { distance = value; }
	}
}
