/*
 * Callback taking a preset number and whether the change is instant.
 */
namespace CS.GUI
{
	public delegate void ExtendableSelectablePresetChangedDelegate(int preset, bool instant);
}
