/*
 * Callback for selection state changes, told only whether the change is instant.
 */
namespace CS.GUI
{
	public delegate void ExtendableSelectableStateChangedDelegate(bool instant);
}
