/*
 * Editor asset describing toast messages. Each cell pairs a ToastTypes value with header and label
 * text (a localization string and a color), a background sprite, and fade timings split into
 * fade-in, full visibility and fade-out durations. The property returns the serialized list
 * itself, and nothing here prevents two cells from using the same toast type.
 */
namespace Configuration
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Shelter toast messages configuration node class. (For holding toast messages configuration data).
    /// </summary>
    [CreateAssetMenu(fileName = "ShelterMainMessageToastsConfigurationNode", menuName = "Configuration/Shelter/Toasts Configuration Node")]
    public class ShelterMainMessageToastsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] private List<ToastDataCell> toastDataCells;

        public List<ToastDataCell> ToastDataCells => this.toastDataCells;

        [Serializable]
        public class ToastDataCell
        {
            [SerializeField] private TextDataCell headerData;
            [SerializeField] private TextDataCell labelData;
            [SerializeField] private FadeDataCell fadeData;
            [SerializeField] private Sprite desiredBackground;

            [SerializeField] private ToastTypes toastType;

            public TextDataCell HeaderData => this.headerData;
            public TextDataCell LabelData => this.labelData;
            public FadeDataCell FadeData => this.fadeData;
            public Sprite DesiredBackground => this.desiredBackground;
            public ToastTypes ToastType => this.toastType;

            [Serializable]
            public class TextDataCell
            {
                [SerializeField] private string localizationString;
                [SerializeField] private Color desiredColor;

                public string LocalizationString => this.localizationString;
                public Color DesiredColor => this.desiredColor;
            }

            /// <summary>
            /// Total display time is the sum of the three durations, so 0.5, 2 and 0.5 give 3 in
            /// the same unit.
            /// </summary>
            [Serializable]
            public class FadeDataCell
            {
                [SerializeField] private float fadeinDuration;
                [SerializeField] private float fullVisibilityDuration;
                [SerializeField] private float fadeoutDuration;

                public float FadeinDuration => this.fadeinDuration;
                public float FullVisibilityDuration => this.fullVisibilityDuration;
                public float FadeoutDuration => this.fadeoutDuration;
            }
        }

        /// <summary>
        /// Unity serializes enum fields as their integer values. Changing an explicit number would
        /// make existing assets point at a different toast type.
        /// </summary>
        public enum ToastTypes
        {
            /// <summary>
            /// 0 is the value a newly added cell starts with until a type is chosen.
            /// </summary>
            None = 0,
            MutantExtinct = 1,
            MutantNearlyExtinct = 2,
            EndOfDayApproaching = 3,
            ParcelReady = 4
        }
    }
}
