/*
 * Holds a value changed by the buttons or by code. Every change goes through the Value setter,
 * which clamps the number, refreshes the label and button states, and raises OnValueChanged only
 * when the stored number actually changes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.CookBay
{
    /// <summary>
    /// Plus and minus buttons around a quantity label; the value stays between the minimum and the
    /// maximum and goes back to the minimum on reset.
    /// </summary>
    public class QuantityController : MonoBehaviour
    {
        [SerializeField]
        private Button increaseButton;

        [SerializeField]
        private Button decreaseButton;

        [SerializeField]
        private TextMeshProUGUI valueLabel;

        [SerializeField]
        private float minimumValue = 1f;

        [SerializeField]
        private float maximumValue = 99f;

        [SerializeField]
        private float step = 1f;

        /// <summary>
        /// NaN means the value is not set yet; Value reads as the minimum until the first
        /// assignment.
        /// </summary>
        private float value = float.NaN;

        public event Action OnValueChanged;

        public float Value
        {
            get
            {
                return float.IsNaN(value) ? minimumValue : value;
            }
            set
            {
                float clamped = Mathf.Clamp(value, minimumValue, maximumValue);

                // Repeating a value does nothing: at 99 with a maximum of 99, Increase clamps 100
                // back to 99 and no event fires. The first assignment always fires, even when it
                // equals the minimum, because nothing equals NaN.
                if (clamped == this.value)
                {
                    return;
                }

                this.value = clamped;
                UpdateView();
                OnValueChanged?.Invoke();
            }
        }

        protected virtual void Awake()
        {
            increaseButton?.onClick.AddListener(Increase);
            decreaseButton?.onClick.AddListener(Decrease);
            UpdateView();
        }

        public void ResetValue()
        {
            Value = minimumValue;
        }

        public void Increase()
        {
            Value = Value + step;
        }

        public void Decrease()
        {
            Value = Value - step;
        }

        private void UpdateView()
        {
            if (valueLabel != null)
            {
                valueLabel.text = Value.ToString();
            }

            if (increaseButton != null)
            {
                // Each button turns off at its bound, so the buttons can't push past the limits.
                increaseButton.interactable = Value < maximumValue;
            }

            if (decreaseButton != null)
            {
                decreaseButton.interactable = Value > minimumValue;
            }
        }
    }
}
