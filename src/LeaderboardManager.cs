/*
 * Keeps one leaderboard holder alive across scenes and blocks overlapping loads. LoadLeaderboard
 * clears the cached board and passes the request to FacebookManager. LeaderboardLoaded or
 * LeaderboardLoadingFailed ends a load by clearing the flag, storing or dropping the board, and
 * raising the matching static event.
 */
using System;
using UnityEngine;

public class LeaderboardManager : TASingleton<LeaderboardManager>
{
	private bool inLoading = false;
	private Leaderboard leaderboard = null;
	
    public delegate void OnLeaderboardLoadedHandler(Leaderboard leaderboard);
	public static event OnLeaderboardLoadedHandler On_LeaderboardLoaded;
	
	public static Action<string> On_LeaderboardLoadingFailed = delegate(string message) { return; };
	
    protected static bool created = false;
    private void Awake() {
        // The first instance survives scene loads, and any later copy destroys its own game
        // object.
        if(!created) {
            DontDestroyOnLoad(gameObject);
            created = true;
        } else {
            Destroy(this.gameObject);
        }
    }

	public Leaderboard GetLeaderboard() {
		return leaderboard;
	}
	
	public void SetLeaderboard(Leaderboard leaderboard) {
		this.leaderboard = leaderboard;
	}
	
	public void LoadLeaderboard(Action<Leaderboard> callback = null) {
		// While a load is pending, further calls are ignored, and so are their callbacks.
		if(inLoading == false) {
			leaderboard = null;
			inLoading = true;
			TASingleton<FacebookManager>.Instance.LoadLeaderboard(callback);
		}
	}
	
	public void LeaderboardLoaded(Leaderboard leaderboard) {
		inLoading = false;
		this.leaderboard = leaderboard;
		// The event is raised with no empty default handler, so it needs at least one subscriber;
		// the failure action starts with an empty delegate.
		On_LeaderboardLoaded(leaderboard);
	}
	
	public void LeaderboardLoadingFailed(string message) {
		inLoading = false;
		leaderboard = null;
		On_LeaderboardLoadingFailed(message);
	}
}
