/*
 * Changes a horizontal or vertical layout group's spacing and/or padding to match the selection
 * state, each behind its own flag. One Settings block maps each state to a StateSettings, and
 * UIUtils.GetStateData picks the entry. That block is used whatever CurrentPreset is. Changes are
 * applied instantly or tweened with DOTween over settings.animationTime. Padding is tweened as a
 * Vector4 in left, right, top, bottom order and written back as whole-number RectOffset values.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class ExtendableSelectableLayoutGroupControl : ExtendableSelectableExtension
    {
        #region Variables
        [SerializeField]
        private HorizontalOrVerticalLayoutGroup targetGroup;
        [SerializeField]
        private bool changeSpacing;
        [SerializeField]
        private bool changePadding;
        [SerializeField]
        private Settings settings;
        #endregion

        #region Methods
        public override void OnSelectableValidate(IExtendableSelectable selectable)
        {
            // Syncs the preset from the selectable and applies instantly, so inspector edits show
            // at once in the editor.
            CurrentPreset = selectable.CurrentPreset;
            UpdateSettings(settings, selectable.CurrentSelectionState, instant: true);
        }

        protected override void OnStateChanged(bool instant)
        {
            UpdateSettings(settings, CurrentSelectionState, instant);
        }

        private void UpdateSettings(Settings settings, SelectionState state, bool instant)
        {
            if (targetGroup == null)
            {
                return;
            }

            StateSettings targetSettings = UIUtils.GetStateData(settings, state);
            float time = settings.animationTime;

            // A zero animation time takes the instant path, just as an explicit instant request
            // does.
            if (instant || time == 0f)
            {
                ApplySettingsInstant(targetSettings);
            }
            else
            {
                ApplySettings(targetSettings, time);
            }
        }

        private void ApplySettingsInstant(StateSettings settings)
        {
            if (changeSpacing)
            {
                SpacingSetter(settings.spacing);
            }

            if (changePadding)
            {
                PaddingSetter(ToVector4(settings.padding));
            }
        }

        private void ApplySettings(StateSettings settings, float time)
        {
            if (changeSpacing)
            {
                DOTween.To(SpacingGetter, SpacingSetter, settings.spacing, time);
            }

            if (changePadding)
            {
                DOTween.To(PaddingGetter, PaddingSetter, ToVector4(settings.padding), time);
            }
        }

        private float SpacingGetter() => targetGroup.spacing;
        private void SpacingSetter(float value) => targetGroup.spacing = value;

        private Vector4 PaddingGetter() => ToVector4(targetGroup.padding);
        /// <summary>
        /// The casts truncate toward zero: a tweened left value of 7.8 becomes 7. The endpoints
        /// come from RectOffset integers, so the final value is exact.
        /// </summary>
        private void PaddingSetter(Vector4 values)
        {
            // A fresh RectOffset is assigned through the padding property rather than edited in
            // place, so the group's setter receives the change.
            RectOffset padding = new RectOffset();
            padding.left = (int)values.x;
            padding.right = (int)values.y;
            padding.top = (int)values.z;
            padding.bottom = (int)values.w;
            targetGroup.padding = padding;
        }

        private static Vector4 ToVector4(RectOffset rectOffset)
        {
            // The component order must match PaddingSetter, which reads x, y, z and w back as
            // left, right, top and bottom.
            return new Vector4(rectOffset.left, rectOffset.right, rectOffset.top, rectOffset.bottom);
        }
        #endregion

        #region Helper Classes
        [Serializable]
        private class Settings : UIExtendableSelectablePreset<StateSettings>
        {
            /// <summary>
            /// Setting this to 0 makes every state change instant.
            /// </summary>
            public float animationTime = 0.1f;
        }

        [Serializable]
        private class StateSettings
        {
            public float spacing;
            public RectOffset padding;
        }
        #endregion
    }
}
