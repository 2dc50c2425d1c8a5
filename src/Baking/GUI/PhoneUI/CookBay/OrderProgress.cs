/*
 * Redraws a parcel's delivery countdown every frame: the remaining seconds, a fill bar, and a
 * status text whose colour switches once time runs out. SetData must run before the first Update,
 * which reads the parcel unguarded.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class OrderProgress : MonoBehaviour
    {
        [SerializeField] private Image fillMask;
        [SerializeField] private Image fill;
        [SerializeField] private AutoLocalizedTextMeshProUGUI progressText;
        [SerializeField] private TextMeshProUGUI timeValue;
        [SerializeField] private GUIStylesheet colors;
        
        private float timeLeft;
        private global::Parcel.ParcelData parcel;

        private void Update()
        {
            timeLeft = parcel.TimeTillDelivery;
            timeValue.text = timeLeft.ToString("F0");
            timeValue.gameObject.SetActive(timeLeft > 0);
            // The fill is the elapsed share, with negative time clamped to zero: a duration of 60
            // with 15 left gives 0.75, and -5 left gives 1.
            fillMask.fillAmount = (parcel.DeliveryDuration - Mathf.Max(timeLeft, 0)) / parcel.DeliveryDuration;
            fill.color = timeLeft > 0 ? colors.normalColor : colors.highlightColor;
            progressText.text = timeLeft > 0 ? "DLC_CC_state_in_progress" : "DLC_CC_state_completed";
            progressText.color = timeLeft > 0 ? colors.normalColor : colors.highlightColor;
        }

        public void SetData(global::Parcel.ParcelData parcel)
        {
            this.parcel = parcel;
        }
    }
}
