/*
 * Shows an order's remaining time as a slider and a label. In Start, if the time limit is off or
 * sandbox mode is on, it hides the slider and label, shows the infinite icon and fades the listed
 * graphics to fadedAlpha. Otherwise it hides only the icon. Order tiles call UpdateData every
 * frame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Orders
{
    public class GUITimeControl : MonoBehaviour
    {
        [SerializeField] private Slider timeSlider;
        [SerializeField] private TMP_Text timeLabel;
        [SerializeField] private Image infiniteIcon;
        [SerializeField] private List<Graphic> fadedElements;
        [SerializeField] private float fadedAlpha;
        
        private void Start()
        {
            if (!Game.CurrentSushiGameService.SushiTime.TimeLimitEnabled || LanleTix.Singleton<GameManager>.Me.IsSandboxMode)
            {
                timeSlider.gameObject.SetActive(false);
                infiniteIcon.gameObject.SetActive(true);
                timeLabel.gameObject.SetActive(false);

                foreach (var fadedElement in fadedElements)
                {
                    PresentationUtils.SetAlpha(fadedElement, fadedAlpha);
                }

                return;
            }
            
            infiniteIcon.gameObject.SetActive(false);
        }

        public void UpdateData(float remainingTime, float maxDuration)
        {
            // The slider gets the remaining fraction of the duration. For example, 30 of 120
            // seconds gives 0.25.
            timeSlider.value = remainingTime / maxDuration;
            timeLabel.text = GUIOrderTile.FormatTime(remainingTime);
        }
    }
}
