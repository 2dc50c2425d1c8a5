/// <summary>
/// Pause-menu button kinds: None at zero, then ten actions from Continue to BakingTutorial.
/// </summary>
public enum GUIPauseMenuButtonType
{
	None,
	Continue,
	LoadTutorial,
	PelneLorTutorial,
	SaveGame,
	LoadGame,
	Settings,
	BackToMenu,
	BackToGameModes,
	Restart,
	BakingTutorial
}
