/*
 * Holds three leader lists, for score, distance and enemies; both lookups search only the score
 * list.
 */
using System.Collections.Generic;

public class Leaderboard {
    private IList<Leader> scoreLeaders;
    private IList<Leader> distanceLeaders;
    private IList<Leader> enemyLeaders;
    
    public IList<Leader> ScoreLeaders {
        get { return this.scoreLeaders; }
        set { this.scoreLeaders = value; }
    }

    public IList<Leader> DistanceLeaders {
        get { return this.distanceLeaders; }
        set { this.distanceLeaders = value; }
    }

    public IList<Leader> EnemyLeaders {
        get { return this.enemyLeaders; }
        set { this.enemyLeaders = value; }
    }

    /// <summary>
    /// Returns the first score leader whose username equals id, or null when the list is null or
    /// has no match.
    /// </summary>
    public Leader FindLeaderById(string id) {
        Leader leader = null;
        if (this.scoreLeaders != null) {
            foreach(Leader l in this.scoreLeaders)
                if (l.username == id) {
                    leader = l;
                    break;
                }
        }

        return leader;
    }
	
	/// <summary>
	/// Gives a 1-based position, so a match on the third entry returns 3 and no match returns -1.
	/// scoreLeaders must be set, since foreach over null throws.
	/// </summary>
	public int GetMyScoreLeadersPosition() {
		int i = 1;
		int ret = -1;
		foreach(Leader leader in scoreLeaders) {
			if(leader.username == TASingleton<GameSettings>.Instance.UserId) {
				ret =  i;
				break;
			}
			++i;
		}
		return ret;				
	}
}
