/// <summary>
/// Game scenes with implicit values 0 to 5; Lobby comes last, so it is 5.
/// </summary>
public enum GameScene {
	StartupScene,
	MainMenu,
	Game,
	Settings,
	GameOver,
    Lobby
}
