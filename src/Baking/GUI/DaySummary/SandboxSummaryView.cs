/*
 * Holds the sandbox-mode day summary widgets: a sold-pastries text plus one slider and one value
 * text for each of six reaction kinds. All are bound in the inspector and exposed through
 * read-write properties. The window appears only while the global game state is BakingSandbox.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.DaySummary
{
    public class SandboxSummaryView : ConditionalAppearanceWindow
    {
        [Header("Sandbox summary view")]
        [SerializeField]
        private Text soldPastries;
        [SerializeField]
        private Slider likeSliderValue;
        [SerializeField]
        private Slider heartSliderValue;
        [SerializeField]
        private Slider hahaSliderValue;
        [SerializeField]
        private Slider wowSliderValue;
        [SerializeField]
        private Slider sadSliderValue;
        [SerializeField]
        private Slider angrySliderValue;
        [SerializeField]
        private Text likeValue;
        [SerializeField]
        private Text heartValue;
        [SerializeField]
        private Text hahaValue;
        [SerializeField]
        private Text wowValue;
        [SerializeField]
        private Text sadValue;
        [SerializeField]
        private Text angryValue;

        /// <summary>
        /// Each property reads or replaces the serialized reference directly; assigning one rebinds
        /// that widget for this instance only.
        /// </summary>
        public Text SoldPastries { get => soldPastries; set => soldPastries = value; }
        public Slider LikeSliderValue { get => likeSliderValue; set => likeSliderValue = value; }
        public Slider HeartSliderValue { get => heartSliderValue; set => heartSliderValue = value; }
        public Slider HahaSliderValue { get => hahaSliderValue; set => hahaSliderValue = value; }
        public Slider WowSliderValue { get => wowSliderValue; set => wowSliderValue = value; }
        public Slider SadSliderValue { get => sadSliderValue; set => sadSliderValue = value; }
        public Slider AngrySliderValue { get => angrySliderValue; set => angrySliderValue = value; }
        public Text LikeValue { get => likeValue; set => likeValue = value; }
        public Text HeartValue { get => heartValue; set => heartValue = value; }
        public Text HahaValue { get => hahaValue; set => hahaValue = value; }
        public Text WowValue { get => wowValue; set => wowValue = value; }
        public Text SadValue { get => sadValue; set => sadValue = value; }
        public Text AngryValue { get => angryValue; set => angryValue = value; }

        /// <summary>
        /// Both this view and the ranking view test the same game manager state, and this one
        /// requires BakingSandbox while the ranking view requires Baking, so the two never show
        /// together.
        /// </summary>
        public override bool ShouldShowWindow()
        {
            return LanleTix.Singleton<GameManager>.Me.GameState == GameState.BakingSandbox;
        }

        public void SetData()
        {
        }
    }
}
