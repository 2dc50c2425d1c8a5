/// <summary>
/// Joystick types, with AUTO alongside explicit PS4, XONE, X360 and KEYBOARD choices.
/// </summary>
public enum JoystickType
{
	AUTO,
	PS4,
	XONE,
	X360,
	KEYBOARD
}
