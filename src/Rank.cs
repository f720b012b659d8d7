/// <summary>
/// Simple pairing of a numeric rank id with its name; both can be changed after construction.
/// </summary>
public class Rank
{
	private int id;
	private string rankname;
	
	public Rank(int id, string rankname)
	{
		this.id = id;
		this.rankname = rankname;
	}
	
	public int Id
	{
		get { return id; }
		set { id = value; }
	}
	
	public string Rankname
	{
		get { return rankname; }
		set { rankname = value; }
	}
}
