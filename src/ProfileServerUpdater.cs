/*
 * Keeps one persistent component that forwards player stats to NetworkInterface.PostPlayerStats
 * and can start the WiFi reachability check. UpdateProfile forwards only in GPS movement mode,
 * while HandleQueueItem forwards unconditionally.
 */
using System.Collections;
using UnityEngine;

public class ProfileServerUpdater : TASingleton<ProfileServerUpdater>
{
    protected Queue  statsQueue;
    protected static bool created = false;
    public    bool processing;
    public    int  serverping;
    public    bool liveServer;
    public    bool disconnectServer;
    public    int  queuesize;
    protected int  maxpingserver = 2;

    void Awake ()
    {
       // Only the first instance initializes the queue and flags and survives scene loads; later
       // copies destroy themselves.
       if (!created) {
            DontDestroyOnLoad (gameObject);
            statsQueue         = new Queue();
            created            = true;
            processing         = false;
            serverping         = 0;
            liveServer         = false;
            disconnectServer   = false;
        }
        else {
            Destroy(this.gameObject);
        }
    }


    void Start () {
    }

    void Update () {
    }

    public void UpdateProfile(PlayerStatsNetworkTransform info) {
        if(TASingleton<GameSettings>.Instance.MovementMode == NavSourceEnum.GPS)
            TASingleton<NetworkInterface>.Instance.PostPlayerStats(info);
    }

    protected void HandleQueueItem(PlayerStatsNetworkTransform info) {
        TASingleton<NetworkInterface>.Instance.PostPlayerStats(info);
    }

  	protected void EstablishServerConnection() {
    	// The coroutine runs on this component, so it stops when this object is destroyed.
    	StartCoroutine(TASingleton<NetworkInterface>.Instance.TestWIFIConnection());
  	}
}
