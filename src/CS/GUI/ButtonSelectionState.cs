/*
 * Visual states of a button: normal, highlighted, pressed, disabled.
 */
namespace CS.GUI
{
	public enum ButtonSelectionState
	{
		Normal,
		Highlighted,
		Pressed,
		Disabled
	}
}
