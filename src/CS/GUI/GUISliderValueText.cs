/*
 * Keeps a Text in step with a slider, showing the value times scale with precision decimals
 * between the localized prefix and suffix; for example, 0.75 with scale 100 and precision 0 shows
 * 75.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    [RequireComponent(typeof(Text))]
    public class GUISliderValueText : MonoBehaviour
    {
        [SerializeField] private Slider slider;
        [SerializeField, Tooltip("How to scale displayed value?")] private int scale = 1;
        [SerializeField, Tooltip("How many digits after comma?")] private int precision;
        [SerializeField, Tooltip("What prefix and suffix for displayed text?")] private string prefix;
        [SerializeField, Tooltip("What prefix and suffix for displayed text?")] private string suffix;

        private Text text;

        private void Awake()
        {
            text = GetComponent<Text>();
            slider.onValueChanged.AddListener(UpdateValue);
        }

        /// <summary>
        /// Awake only subscribes to changes, so Start writes the starting value once.
        /// </summary>
        private void Start()
        {
            UpdateValue(slider.value);
        }

        private void UpdateValue(float value)
        {
            text.text = Localization.Get(prefix) + (value * scale).ToString("F" + precision.ToString()) + Localization.Get(suffix);
        }
    }
}
