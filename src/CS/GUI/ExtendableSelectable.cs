/*
 * A plain Unity Selectable that tracks its selection state and an integer preset, and raises
 * events when either one changes. The overridden DoStateTransition stores the state, runs the base
 * transition and then fires SelectionStateChanged. InstantClearState also goes through that path
 * with an instant Normal transition. AllowSelection set to false clears a non-normal state first
 * and then makes Select and OnSelect return without doing anything.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CS.GUI
{
    public class ExtendableSelectable : Selectable, IExtendableSelectable
    {
        bool allowSelection = true;

        public event ExtendableSelectableStateChangedDelegate SelectionStateChanged;
        public event ExtendableSelectablePresetChangedDelegate PresetChanged;

        public CS.GUI.SelectionState CurrentSelectionState { get; private set; }
        public int CurrentPreset { get; private set; }

        public bool AllowSelection
        {
            get => allowSelection;
            set
            {
                // The state is cleared before the flag is stored, so the instant Normal transition
                // still reaches listeners.
                if (!value && currentSelectionState != SelectionState.Normal)
                    InstantClearState();

                allowSelection = value;
               
            }
        }

        public void DoStateTransition(CS.GUI.SelectionState state, bool instant)
        {
            // The cast between the two enums is numeric, so their members must line up by value.
            DoStateTransition((Selectable.SelectionState)state, instant);
        }

        protected override void DoStateTransition(SelectionState state, bool instant)
        {            
            // The state is assigned before the event, so handlers that read CurrentSelectionState
            // see the new state.
            CurrentSelectionState = (CS.GUI.SelectionState)state;

            base.DoStateTransition(state, instant);

            SelectionStateChanged?.Invoke(instant);
        }

        protected override void InstantClearState()
        {
            base.InstantClearState();

            DoStateTransition(SelectionState.Normal, true);
        }

        public void SetPreset(int preset, bool instant)
        {
            // Repeated or negative presets are rejected, so PresetChanged signals only real
            // changes.
            if (CurrentPreset == preset || preset < 0)
                return;

            CurrentPreset = preset;

            PresetChanged?.Invoke(preset, instant);
        }

        public override void Select()
        {
            if (!allowSelection)
                return;

            base.Select();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            if (!allowSelection)
                return;

            base.OnSelect(eventData);
        }

        public void SetPresetAnimated(int preset)
        {
            // Passing instant false asks listeners to animate the change.
            SetPreset(preset, false);
        }
    }
}
