/*
 * Tracks the player's current rank id and name in a single object kept across scenes, and holds
 * the XP curve used to turn experience into a rank. Promote moves up one rank, asks
 * InventoryManager to unlock the items for the new rank, and keeps them plus a flag until
 * MarkPromotionNotified is called; FlushToFileAsString saves rank data together with the current
 * round and stage attempts read from LevelManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RankManager : TASingleton<RankManager> {
	private int id;
	private string rankname;

	private bool hasUnnotifiedPromotion;
	private System.Collections.Generic.ICollection<InventoryItem> lastPromotionUnlockedItems;
	
	protected static bool created = false;

	// Use this for initialization
	void Awake () {
		if (!created) {
			DontDestroyOnLoad (this.gameObject);
			created = true;
		} else {
			Destroy (this.gameObject);
		}
	}
	
	// Use this for initialization
	void Start () {
		if (TASingleton<GameSettings>.Instance.StaticProfileData == true)
		{
			Load();
		}

		hasUnnotifiedPromotion = false;
		lastPromotionUnlockedItems = null;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public int GetId() {
		return id;
	}
	
	public string GetRankName()
	{
		return rankname;
	}
	
	public void SetId(int _id) {
		id = _id;
	}
	
	public int GetRank()
	{
		return id;
	}

	private int GetXPFromRankToNext(int fromRank)
	{
		// Gap between consecutive ranks in the formula: 400 from rank 1, growing by 100 per rank,
		// so 1000 from rank 7.
		return 400 + (fromRank-1) * 100;
	}

	public int GetXPForRank(int rank)
	{
		switch (rank) {
		case 1:
			return 0;
		case 2:
			return 100;
		case 3:
			return 300;
		case 4:
			return 650;
		case 5:
			return 1000;
		case 6:
			return 1650;
		case 7:
			return 2500;
		default:
			// Ranks 8 and above use an arithmetic-series sum offset by 1400: rank 8 gives 7 *
			// (2000 - 600) / 2 - 1400 = 3500, and rank 9 gives 4600.
			int fromRank = rank - 1;
			/* 2*(totalXP) = N* (2*xpFromFirst - (N-1)*xpDiffBtwLevels) where N is number of levels */
			return (fromRank  * (2*GetXPFromRankToNext(fromRank) - (fromRank-1)*100) / 2) - 1400;
		}
	}

	public int GetXPInRank(int rank, int xp) {
		return xp - GetXPForRank(rank);
	}

	public int GetNextRank()
	{
		return GetRank () + 1;
	}

	public void SetRankName(string _name)
	{
		rankname = _name;
	}

	public int CalcRankForXP(int xp) {
		int rank = 1;
		// Climbs while the XP reaches the next threshold; 700 XP passes 100, 300 and 650 but not
		// 1000, giving rank 4.
		while (xp >= GetXPForRank(rank + 1)) {
			rank += 1;
		}
		return rank;
	}

	public void Promote() {
		// The id is raised before unlocking, so the items fetched are those for the new rank.
		id++;
		Analytics.RankPromoted (id);
		lastPromotionUnlockedItems = TASingleton<InventoryManager>.Instance.UnlockItems (GetRank());
		hasUnnotifiedPromotion = true;
	}

	public bool HasUnnotifiedPromotion() {
		return hasUnnotifiedPromotion;
	}

	public void MarkPromotionNotified() {
		hasUnnotifiedPromotion = false;
	}

	public ICollection<InventoryItem> GetLastPromotionUnlockedItems() {
		return lastPromotionUnlockedItems;
	}
	
	
	
	
	protected void Load ()
	{
		if (TASingleton<GameSettings>.Instance.StaticProfileData == true)
		{
			id = 1;
			rankname="Trainee";
		}
	}
	
	public override string ToString ()
	{
		string s = "Rank: " + rankname + " (" + id + ")";
		return s;
	}
	
	public void FlushToFileAsString (System.IO.TextWriter output)
	{
		output.Write("#Rank#");
		output.WriteLine();
		
		// id
		output.Write(":");
		output.Write("id");
		output.Write("=");
		output.Write(id);
		output.Write(":");
		output.WriteLine();
		
		// name
		output.Write(":");
		output.Write("rankname");
		output.Write("=");
		if (rankname!=null) { output.Write(rankname); };
		output.Write(":");
		output.WriteLine();

		output.Write(":");
		output.Write("round");
		output.Write("=");
		output.Write(TASingleton<LevelManager>.Instance.GetCurrentRound());
		output.Write(":");
		output.WriteLine();

		output.Write(":");
		output.Write("stageAttempts");
		output.Write("=");
		output.Write(TASingleton<LevelManager>.Instance.AttemptsInCurrentStage);
		output.Write(":");
		output.WriteLine();

	}
}
