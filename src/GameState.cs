/// <summary>
/// Game lifecycle states, plus MoveableState below for moving, vanishing, waiting or exploded
/// objects.
/// </summary>
public enum GameState {
	GameOver,
	GameRestart,
	GameStarted,
	GameNotReady,
	ServerReady,
	GameReady
}

public enum MoveableState {
	MOVING,
	VANISHING,
	WAITING,
	EXPLODED
}
