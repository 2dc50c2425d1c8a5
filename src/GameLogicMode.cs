/// <summary>
/// Two game logic modes, Normal at zero and Baking at one.
/// </summary>
public enum GameLogicMode
{
	Normal,
	Baking
}
