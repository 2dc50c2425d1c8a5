/*
 * One row of the day earnings list: a label, a colour-formatted cash value and an optional bottom
 * divider. Its animated parts are readied before the row is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class ShelterDayEarningsListElement : MonoBehaviour
    {
        [SerializeField]     private TMPro.TMP_Text label       = default;
        [SerializeField]     private TMPro.TMP_Text value       = default;
        [SerializeField]     private Image bottomDivider      = default;

        [SerializeField]
        private List<DaySummary.Earnings.GUIAnimatedEntryElement> animatedElements = default;
        public List<DaySummary.Earnings.GUIAnimatedEntryElement> AnimatedElements => animatedElements;

        public void SetData(string label, float value, bool bottomDividerEnabled)
        {
            this.label.text = label;
            // The raw float is turned into display text by FormatCashColored.
            this.value.text = ShelterPresentationUtils.FormatCashColored(value);

            bottomDivider.enabled = bottomDividerEnabled;
        }

        public void SetDividerEnabled(bool dividerEnabled)
        {
            // Lets the divider be toggled later without resetting the label or value.
            bottomDivider.enabled = dividerEnabled;
        }

        /// <summary>
        /// Prepares all animated entry elements for entry animation.
        /// </summary>
        public void PrepareForEntry()
        {
            // Each animated element is prepared first; the row's GameObject is only activated
            // afterwards.
            foreach(var animatedElement in animatedElements)
            {
                animatedElement.Prepare();
            }

            gameObject.SetActive(true);
        }
    }
}
