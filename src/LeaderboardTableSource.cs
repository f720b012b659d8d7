/// <summary>
/// Which stat a leaderboard table is drawn from: score 0, distance 1, or enemies 2.
/// </summary>
public enum LeaderboardTableSource {
	SCORE,
	DISTANCE,
	ENEMIES
}
