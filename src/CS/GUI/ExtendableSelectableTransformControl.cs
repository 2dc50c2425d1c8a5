/*
 * Drives a RectTransform's scale, sizeDelta and local rotation from the selection state, each
 * behind its own flag. The component itself implements IUIStateSettings, so its four serialized
 * StateSettings act as preset 0, and the presets list supplies presets 1 to Count. On every state
 * or preset change it picks the preset and the state entry, then either sets the values at once or
 * starts DOTween tweens over transitionTime. A tween is skipped when the property is already
 * approximately at its target.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
    public class ExtendableSelectableTransformControl : ExtendableSelectableExtension, IUIStateSettings<ExtendableSelectableTransformControl.StateSettings>
    {
        #region Variables
        [SerializeField]
        private RectTransform controlledTransform;
        [SerializeField]
        private float transitionTime = 0.1f;
        [SerializeField]
        private bool controlScale;
        [SerializeField]
        private bool controlSizeDelta;
        [SerializeField]
        private bool controlRotation;
        [SerializeField]
        private StateSettings normalSettings;
        [SerializeField]
        private StateSettings highlightedSettings;
        [SerializeField]
        private StateSettings pressedSettings;
        [SerializeField]
        private StateSettings disabledSettings;
        [SerializeField]
        private List<Preset> presets;
        #endregion

        #region Properties
        public StateSettings NormalSettings => normalSettings;
        public StateSettings HighlightedSettings => highlightedSettings;
        public StateSettings PressedSettings => pressedSettings;
        public StateSettings DisabledSettings => disabledSettings;
        #endregion

        #region Methods
        protected override void OnStateChanged(bool instant)
        {
            // Passes this as the default, cast to the interface, so preset 0 resolves to the
            // component's own four settings fields.
            IUIStateSettings<StateSettings> chosenSettings = SelectPreset<IUIStateSettings<StateSettings>>(this, presets, CurrentPreset);
            StateSettings target = UIUtils.GetStateData(chosenSettings, CurrentSelectionState);

            DoTransition(target, instant);
        }

        protected override void OnPresetChanged(int preset, bool instant)
        {
            base.OnPresetChanged(preset, instant);
            OnStateChanged(instant);
        }

        private void DoTransition(StateSettings settings, bool instant)
        {
            // Without a target transform, state changes do nothing.
            if (controlledTransform == null)
            {
                return;
            }

            if (controlScale)
            {
                if (instant)
                {
                    controlledTransform.localScale = settings.targetScale;
                }
                else if (!controlledTransform.localScale.Approximately(settings.targetScale))
                {
                    controlledTransform.DOScale(settings.targetScale, transitionTime);
                }
            }

            if (controlSizeDelta)
            {
                if (instant)
                {
                    controlledTransform.sizeDelta = settings.sizeDelta;
                }
                else if (!controlledTransform.sizeDelta.Approximately(settings.sizeDelta))
                {
                    controlledTransform.DOSizeDelta(settings.sizeDelta, transitionTime);
                }
            }

            if (controlRotation)
            {
                if (instant)
                {
                    // targetRotation holds Euler angles in degrees and is turned into a quaternion
                    // for the instant case.
                    controlledTransform.localRotation = Quaternion.Euler(settings.targetRotation);
                }
                else if (!controlledTransform.localRotation.Approximately(settings.targetRotation))
                {
                    // Tweens toward the same Euler angles used by the instant path.
                    controlledTransform.DOLocalRotate(settings.targetRotation, transitionTime);
                }
            }
        }
        #endregion

        #region Helper Classes
        [Serializable]
        public class StateSettings
        {
            public Vector2 sizeDelta;
            /// <summary>
            /// Defaults scale to one, so a state left unconfigured keeps normal size rather than
            /// collapsing to zero.
            /// </summary>
            public Vector3 targetScale = Vector3.one;
            public Vector3 targetRotation;
        }

        [Serializable]
        private class Preset : UIExtendableSelectablePreset<StateSettings>
        {

        }
        #endregion
    }
}
