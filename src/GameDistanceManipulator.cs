using UnityEngine;

/// <summary>
/// Every 3 seconds, starting 1 second in, adds distance while the game is in GameReady.
/// </summary>
public class GameDistanceManipulator : MonoBehaviour
{
	protected float starttime;
	protected float lastDistance;
	
	// Use this for initialization
	void Start ()
	{
		InvokeRepeating("checkDistanceChange", 1.0f, 3.0f);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	// Chesk any distance changed in this 
	private void checkDistanceChange()
	{
		if(TASingleton<GameDirector>.Instance.getGameState() == GameState.GameReady)
		{
			// Multiplied by 3 to match the 3-second repeat, e.g. 5 per second adds 15 per tick.
			TASingleton<CollectableManager>.Instance.incCollectable("DISTANCE", 3 * TASingleton<GameSettings>.Instance.AddDistancePerSec);
		}
	}
}
