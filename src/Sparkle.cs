using UnityEngine;

/// <summary>
/// Plays a TweenScale back and forth, pausing sparkleEvery seconds before each reverse play.
/// </summary>
public class Sparkle : MonoBehaviour {

	private bool rev = false;
	public float sparkleEvery = 2.5f;
	private bool sparkleActivated = false;
	
	// Connect to event handler
	public delegate void OnSparkleDoneHandler();	// Define it
	public static event OnSparkleDoneHandler On_SparkleDone;	// Connect to it
	
	// Use this for initialization
	void Start () {
		rev = false;
		
		// Fire off that we are done
		On_SparkleDone();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void Spark()
	{
		GetComponent<TweenScale>().Play(rev);
		rev = (rev == false);
	}
	
	void Reverse()
	{
		if(rev == false)
		{
			Spark();
		}
		else
		{	
			Invoke("Spark", sparkleEvery);
		}
		// The event is raised again only the first time Reverse runs.
		if(!sparkleActivated)
		{
			sparkleActivated = true;
			On_SparkleDone();
		}
	}
}
