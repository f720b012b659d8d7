/// <summary>
/// One leaderboard entry with names, score, rank, position and picture URL.
/// </summary>
public class Leader {
    public int position;
    public string username;
    public string firstName;
    public string playerName;
    public int score;
    public int rank;
    public string pictureURL;
}
