/*
 * Invokes UnityEvents set up in the inspector. On a state change it invokes the event picked by
 * UIUtils.GetStateData for the current selection state. On a preset change it invokes the event at
 * that preset's index in onEnteredPreset. fireOnInitialization controls whether the base
 * enable-time update runs at all.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CS.GUI
{
    [RequireComponent(typeof(IExtendableSelectable))]
    public class ExtendableSelectableEvents : ExtendableSelectableExtension
    {
        [System.Serializable]
        class Preset: UIExtendableSelectablePreset<UnityEvent>
        { }

        [SerializeField]
        bool fireOnInitialization = true;

        [SerializeField]
        Preset onStateChanged;

        [SerializeField]
        List<UnityEvent> onEnteredPreset;

        protected override void UpdateOnEnable()
        {
            // When false, the base enable-time update is skipped, so enabling the component does
            // not fire state events by itself.
            if (fireOnInitialization)
                base.UpdateOnEnable();
        }

        protected override void OnStateChanged(bool instant)
        {
            if (selectable != null)
                UIUtils.GetStateData(onStateChanged, selectable.CurrentSelectionState).Invoke();
        }

        protected override void OnPresetChanged(int preset, bool instant)
        {
            if (selectable == null || onEnteredPreset.Count == 0)
                return;

            // Indexes are 0-based here: onEnteredPreset[0] belongs to preset 0, and presets past
            // the list invoke nothing.
            if (preset < onEnteredPreset.Count)
                onEnteredPreset[preset].Invoke();
        }
    }
}
