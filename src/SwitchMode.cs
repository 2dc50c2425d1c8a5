/// <summary>
/// Named values of Switch.Mode: Down is the off mode (0), which raises OnSwitchOff.
/// </summary>
public static class SwitchMode
{
	public const int Down = 0;
}
