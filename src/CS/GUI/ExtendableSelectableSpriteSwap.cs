/*
 * Swaps the overrideSprite of an Image to match the selection state and the active preset. Preset
 * 0 uses defaultPreset, and presets 1 to Count come from the list. ExecuteAlways lets the enable
 * and validate paths run in edit mode as well.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    [ExecuteAlways]
    public class ExtendableSelectableSpriteSwap : ExtendableSelectableExtension
    {
        #region Variables
        [SerializeField]
        private Image targetImage;
        [SerializeField]
        private Preset defaultPreset;
        [SerializeField]
        private List<Preset> presets;
        #endregion

        #region Methods
        protected override void OnStateChanged(bool instant)
        {
            Apply(CurrentSelectionState, CurrentPreset);
        }

        /// <summary>
        /// The sprite depends on both preset and state, so a preset change reapplies the current
        /// state.
        /// </summary>
        protected override void OnPresetChanged(int preset, bool instant)
        {
            base.OnPresetChanged(preset, instant);
            OnStateChanged(instant);
        }

        private void Apply(SelectionState state, int preset)
        {
            Preset target = SelectPreset(defaultPreset, presets, preset);
            StateSettings stateSettings = UIUtils.GetStateData(target, state);

            Apply(stateSettings);
        }

        private void Apply(StateSettings settings)
        {
            // Null means there is no data for this state, and the current sprite is left as it is.
            // A null sprite inside the settings clears the override, so the Image falls back to
            // its own sprite.
            if (settings == null)
            {
                return;
            }

            targetImage.overrideSprite = settings.sprite;
        }

        public override void OnSelectableValidate(IExtendableSelectable selectable)
        {
            base.OnSelectableValidate(selectable);

            // Reads preset and state straight from the selectable, since CurrentPreset may not
            // have been set yet in edit mode.
            Apply(selectable.CurrentSelectionState, selectable.CurrentPreset);
        }
        #endregion

        #region Helper Classes
        [Serializable]
        private class Preset : UIExtendableSelectablePreset<StateSettings>
        {

        }

        [Serializable]
        private class StateSettings
        {
            public Sprite sprite;
        }
        #endregion
    }
}
