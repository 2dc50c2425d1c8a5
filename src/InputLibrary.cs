/// <summary>
/// Input device libraries: keyboard and mouse, two controller kinds, and Custom.
/// </summary>
public enum InputLibrary
{
	KeyboardAndMouse,
	XOneController,
	DualShockController,
	Custom
}
