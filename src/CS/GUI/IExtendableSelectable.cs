/*
 * Selectable with numbered presets and selection states, each changeable instantly or not. It has
 * events for both changes and a settable flag that allows selection.
 */
namespace CS.GUI
{
	public interface IExtendableSelectable
	{     
		event ExtendableSelectableStateChangedDelegate SelectionStateChanged;
		event ExtendableSelectablePresetChangedDelegate PresetChanged;

		SelectionState CurrentSelectionState { get; }
		int CurrentPreset { get; }
		bool AllowSelection { get; set; }

		void SetPreset(int preset, bool instant);
		void DoStateTransition(SelectionState state, bool instant);
	}
}
