using TMPro;
using UnityEngine;

namespace Baking.GUI.Hovers
{
    /// <summary>
    /// Class representing a Oven Hover containing both values(current time and current temperature)
    /// for adjusting the baking process
    /// </summary>
    public class BakingOvenHover : CS.GUI.GUIObjectHover
    {
        [SerializeField] private TextMeshProUGUI temperatureLabel = default;
        [SerializeField] private TextMeshProUGUI timeLabel = default;

        /// <summary>
        /// Null when Show was called with no oven. Update skips the label refresh while it is null.
        /// </summary>
        private BakingOvenController CurrentBakingOven { get; set; }

        /// <summary>
        /// Show this hover for the specified oven
        /// </summary>
        /// <param name="bakingOvenTimeInteractable">Oven whose values should be rendered on the hover</param>
        public void Show(BakingOvenController bakingOvenTimeInteractable)
        {
            // The reference is stored before the null check, so passing null clears the previous
            // oven while leaving the hover's active state unchanged.
            CurrentBakingOven = bakingOvenTimeInteractable;

            if (CurrentBakingOven == null)
                return;

            gameObject.SetActive(true);
            UpdateValueLabel();
        }

        /// <summary>
        /// Labels are refreshed every frame so the hover follows live oven values while it is
        /// shown.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (CurrentBakingOven != null)
                UpdateValueLabel();
        }

        /// <summary>
        /// Update values of the label's to reflect the current values in the oven
        /// </summary>
        private void UpdateValueLabel()
        {
            // Uses the shared formatters of the single-value hovers so all oven hovers render
            // temperature and time the same way.
            temperatureLabel.text = BakingOvenTemperatureValueHover.GetTemperatureText(CurrentBakingOven.TemperatureInteractable.CurrentValue);
            timeLabel.text = BakingOvenTimeValueHover.GetTimeText(CurrentBakingOven.TimerInteractable.CurrentValue);
        }
    }
}
