using TMPro;
using UnityEngine;

namespace Baking.GUI.Hovers
{
    /// <summary>
    /// An Interactable Tool Hover which appears above the Oven describing the current values
    /// in the oven for temperature
    /// </summary>
    public class BakingOvenTemperatureValueHover : CS.GUI.GUIObjectHover
    {
        #region Fields
        [SerializeField]
        private TextMeshProUGUI valueLabel = default;

        private BakingOvenTemperatureInteractable CurrentTemperatureInteractable { get; set; }

        #endregion

        #region Members

        /// <summary>
        /// Shared with BakingOvenHover. The float is printed with default ToString and no unit or
        /// rounding.
        /// </summary>
        public static string GetTemperatureText(float temperature)
        {
            return temperature.ToString();
        }

        /// <summary>
        /// Show this hover for the specified temperature interactable
        /// </summary>
        /// <param name="temperatureInteractable">Temperature interactable whose value should be rendered on the hover</param>
        public void Show(BakingOvenTemperatureInteractable temperatureInteractable)
        {
            // Assigned before the null check, so Show(null) drops the old interactable but does
            // not hide an active hover.
            CurrentTemperatureInteractable = temperatureInteractable;

            if (CurrentTemperatureInteractable == null)
                return;

            gameObject.SetActive(true);
            UpdateValueLabel();
        }

        /// <summary>
        /// Refreshes every frame while enabled so the label follows the live temperature.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if (CurrentTemperatureInteractable != null)
                UpdateValueLabel();
        }

        /// <summary>
        /// Update the current value of the current temperature in the oven
        /// </summary>
        private void UpdateValueLabel()
        {
            valueLabel.text = GetTemperatureText(CurrentTemperatureInteractable.CurrentValue);
        }

        #endregion
    }
}
