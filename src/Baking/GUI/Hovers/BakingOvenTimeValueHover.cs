using System;
using TMPro;
using UnityEngine;

namespace Baking.GUI.Hovers
{
    /// <summary>
    /// An Interactable Tool Hover which appears above the Oven describing the current values
    /// in the oven for timer(in a time format: mins and secs)
    /// </summary>
    public class BakingOvenTimeValueHover : CS.GUI.GUIObjectHover
    {
        #region Fields

        /// <summary>
        /// Value in the first colour followed by its unit in the second, for example "5" then the
        /// localized seconds suffix.
        /// </summary>
        private const string timeSegmentFormat = "<color=#FFE6B4>{0}</color><color=#FFAF0B>{1}</color>";

        [SerializeField] private TextMeshProUGUI valueLabel = default;

        private BakingOvenTimerInteractable CurrentTimeInteractable { get; set; }

        #endregion

        #region Members

        /// <summary>
        /// Takes seconds and formats it into a readable string to be printed on the baking oven hover
        /// </summary>
        public static string GetTimeText(float seconds)
        {
            // Only the Minutes and Seconds components are used, so hours are dropped. Example:
            // 3725 seconds shows as 2 m 5 s. Fractional seconds are truncated.
            TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);

            // Under a minute only the seconds segment is shown. Example: 45 seconds shows as 45
            // and the s suffix.
            if (timeSpan.Minutes == 0)
            {
                return string.Format(timeSegmentFormat,
                timeSpan.Seconds, Localization.Get("duration_s"));
            }
            else
            {
                string secondsPart
                    = string.Format(timeSegmentFormat,
                    timeSpan.Seconds, Localization.Get("duration_s"));
                string minutesPart
                    = string.Format(timeSegmentFormat,
                    timeSpan.Minutes, Localization.Get("duration_m"));

                // Minutes come first, separated by a space. Example: 125 seconds shows as 2 m 5 s.
                return minutesPart + " " + secondsPart;
            }

        }

        /// <summary>
        /// Show this hover for the specified timer interactable
        /// </summary>
        /// <param name="bakingOvenTimeInteractable">Timer interactable whose value should be rendered on the hover</param>
        public void Show(BakingOvenTimerInteractable bakingOvenTimeInteractable)
        {
            // Stored before the null check. Show(null) clears the timer without hiding the hover.
            CurrentTimeInteractable = bakingOvenTimeInteractable;

            if (CurrentTimeInteractable == null)
                return;

            gameObject.SetActive(true);
            UpdateValueLabel();
        }

        /// <summary>
        /// Refreshes each frame so the countdown stays current while shown.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            if (CurrentTimeInteractable != null)
                UpdateValueLabel();
        }

        /// <summary>
        /// Update the current value of time in the oven
        /// </summary>
        private void UpdateValueLabel()
        {
            valueLabel.text = GetTimeText(CurrentTimeInteractable.CurrentValue);
        }

        #endregion
    }
}
