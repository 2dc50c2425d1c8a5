/*
 * Shows a cake's preferred baking time, its temperature and a slice count. Show activates the
 * panel and fills the labels, and Hide deactivates it; the slice count label is optional, so every
 * access to it is null-conditional.
 */
using TMPro;
using UnityEngine;

namespace Baking.GUI.Hovers
{
    public class ContainerHoverCakeInfo : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI tmpSeconds;

        [SerializeField]
        private TextMeshProUGUI tmpMinutes;

        [SerializeField]
        private TextMeshProUGUI tmpTemperature;

        [SerializeField]
        private TextMeshProUGUI tmpSlicesCount;

        public void Show(float timeInSeconds, float temperature, float sliceCount)
        {
            gameObject.SetActive(true);
            tmpSlicesCount?.gameObject.SetActive(true);

            SetTime(timeInSeconds);

            // A temperature of 0 hides the label. CookiesFormHover passes 0 when its cakes'
            // temperatures differ.
            tmpTemperature.gameObject.SetActive(temperature != 0);
            tmpTemperature.text = temperature.ToString();
            tmpSlicesCount?.SetText(sliceCount.ToString(), true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            tmpSlicesCount?.gameObject.SetActive(false);
        }

        /// <summary>
        /// Splits the time into its minute and second components and hides any label whose
        /// component is zero. For example, 90 shows 1 and 30, while 60 shows only 1. Hours are
        /// dropped: 3700 shows 1 and 40.
        /// </summary>
        private void SetTime(float seconds)
        {
            var timestamp = System.TimeSpan.FromSeconds(seconds);

            if (timestamp.Minutes < 1)
            {
                tmpMinutes.gameObject.SetActive(false);
            }
            else
            {
                tmpMinutes.gameObject.SetActive(true);
                tmpMinutes.text = timestamp.Minutes.ToString();
            }

            if (timestamp.Seconds < 1)
            {
                tmpSeconds.gameObject.SetActive(false);
            }
            else
            {
                tmpSeconds.gameObject.SetActive(true);
                tmpSeconds.text = timestamp.Seconds.ToString();
            }
        }
    }
}
