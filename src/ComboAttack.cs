/// <summary>
/// Keeps a running kill count shared by a chain of bombs. AddKills adds only the rise in table
/// bonus: for example, 2 kills add 6, and 1 more adds 4, for a total of 10. Counts of 5 or more pay
/// 14.
/// </summary>
public class ComboAttack
{
    public static readonly int[] ComboBonusPerKillCount = new int[] {0, 0, 6, 10, 12, 14};
    
    private int killCount;
    
    private int comboBonus;
    
	public static int GetComboBonusPerKillCount(int count)
	{
		return count < ComboBonusPerKillCount.Length ? ComboBonusPerKillCount[count] : ComboBonusPerKillCount[ComboBonusPerKillCount.Length - 1];
	}

	public void AddKills(int count)
	{
		int newKillCount = killCount + count;
		comboBonus += GetComboBonusPerKillCount(newKillCount) - GetComboBonusPerKillCount(killCount);
		killCount = newKillCount;
	}

	public int KillCount { get { return killCount; } }
	
	public int ComboBonus { get { return comboBonus; } }
	
	public void ClearComboBonus()
	{
		comboBonus = 0;
	}
}
