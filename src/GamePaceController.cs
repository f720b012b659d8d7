/*
 * Counts game-ready events as a pace number for the current game: each On_GameReady from
 * GameWorldController adds gamePaceDelta and copies the value into the paceView string, and each
 * GameManager.On_GameStop resets both to zero.
 */
using UnityEngine;

public class GamePaceController : MonoBehaviour {
	public delegate void GamePaceChangeHandler(int curPase);
	public static event GamePaceChangeHandler On_GamePaceChange;
	
	protected int gamePace = 0;
	protected float gamePaceFreq = 30.0f;
	protected int gamePaceDelta = 1;
	public string paceView = "0";
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	// On Game Ready
	protected void On_GameReady()
	{
		UpdateGamePace();
	}
	
	protected void On_GameStop()
	{
		paceView = "0";
		gamePace = 0;
	}
	
	// Update game pace every interval
	protected void UpdateGamePace()
	{
		// Example: with a delta of 1, two game-ready events after a stop give 2 and "2".
		gamePace += gamePaceDelta;
		paceView = gamePace.ToString();
	}
	
	public int GetGamePace()
	{
		return gamePace;
	}
	
	private void OnEnable()
	{
		GameWorldController.On_GameReady += new GameWorldController.OnGameReadyHandler(On_GameReady);
		GameManager.On_GameStop += new GameManager.OnGameStopHandler(On_GameStop);
	}
	
	private void OnDisable()
	{
		GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler(On_GameReady);
		GameManager.On_GameStop -= new GameManager.OnGameStopHandler(On_GameStop);
	}
	
	private void OnDestroy()
	{
		GameWorldController.On_GameReady -= new GameWorldController.OnGameReadyHandler(On_GameReady);
		GameManager.On_GameStop -= new GameManager.OnGameStopHandler(On_GameStop);
	}
}
