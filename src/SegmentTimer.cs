/*
 * Measures time from a start point. starttime is set in Start and again whenever
 * GameWorldController raises On_GameReady, and TimePassedSinceStart passes it to
 * Utility.TimePassed.
 */
using UnityEngine;

public class SegmentTimer : MonoBehaviour
{
    private float starttime;

    void Start()
    {   
        starttime = Time.time;
    }
    
    void Update()
    {
    
    }
    
    public float TimePassedSinceStart()
    {
        return Utility.TimePassed(starttime);
    }
    
    public void ResetTimer()
    {
        starttime = Time.time;
    }
    
    protected void On_GameReady()
    {
        ResetTimer();
    }

    void OnEnable()
    {
        // Subscribed only while enabled. OnDisable and OnDestroy both unsubscribe, so a disabled
        // or destroyed timer is no longer reset.
        GameWorldController.On_GameReady += new GameWorldController.OnGameReadyHandler(On_GameReady);
    }
    
    void OnDisable()
    {
        GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler(On_GameReady);
    }
    
    void OnDestroy()
    {
        GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler(On_GameReady);
    }
    
    public void OnApplicationQuit ()
    {
    }
}
