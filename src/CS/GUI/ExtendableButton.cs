/*
 * A Unity UI Button that records its selection state and an integer preset, and raises an event
 * whenever either one changes so that other components can react. Each state transition goes
 * through the overridden DoStateTransition, including the forced return to Normal from
 * InstantClearState. That override stores the new state, runs the base transition and then fires
 * SelectionStateChanged. Setting AllowSelection to false first clears any non-normal state, and
 * from then on Select and OnSelect do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CS.GUI
{
    public class ExtendableButton : Button, IExtendableSelectable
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
                // Clearing happens while selection is still allowed, so listeners get an instant
                // Normal transition before selection is blocked.
                if (!value && currentSelectionState != SelectionState.Normal)
                    InstantClearState();

                allowSelection = value;

            }
        }

        public void DoStateTransition(CS.GUI.SelectionState state, bool instant)
        {
            // The cast maps members by numeric value, so both enums must keep the same order.
            DoStateTransition((Selectable.SelectionState)state, instant);
        }

        protected override void DoStateTransition(Selectable.SelectionState state, bool instant)
        {            
            // The state is stored before the event fires, so SelectionStateChanged handlers read
            // the new value.
            CurrentSelectionState = (CS.GUI.SelectionState)state;

            base.DoStateTransition(state, instant);

            SelectionStateChanged?.Invoke(instant);
        }

        protected override void InstantClearState()
        {
            base.InstantClearState();

            // After the base reset, a Normal transition is forced so that CurrentSelectionState
            // and listeners follow it.
            DoStateTransition(Selectable.SelectionState.Normal, true);
        }

        public void SetPreset(int preset, bool instant)
        {
            // Negative values and repeats are ignored, so calling SetPreset(2, …) twice raises
            // PresetChanged only once.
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
            SetPreset(preset, false);
        }
    }
}
