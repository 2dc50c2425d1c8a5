/// <summary>
/// VSync options: off at 0, every vertical blank at 1, every second blank at 2.
/// </summary>
public enum VSyncType
{
	None = 0,
	EveryVBlank = 1,
	SecondVBlank
}
