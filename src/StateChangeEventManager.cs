using UnityEngine;

public class StateChangeEventManager : TASingleton<StateChangeEventManager>
{
	// Use this for initialization
	void Awake ()
	{
		
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public delegate void StateChangeHandler(StateChangeType change);
    public static event StateChangeHandler On_StateChange;

	public void RaiseEvent(StateChangeType change) 
	{
        // The event is raised only after a GUIProxy instance exists and at least one handler is
        // attached. Otherwise the change is dropped and not queued.
        if (TASingleton<GUIProxy>.Instance != null && On_StateChange != null)
		    On_StateChange(change);
    }
}
