/*
 * Summary button for one product. It shows an icon, a localized name, the score as a percentage
 * and as a filled bar colored by thresholds, and raises OnSelect when PerformOnSelect is called.
 * SetData fills everything from a product ID and a 0..1 score, where -1 marks a missing score.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class GUILeaderboardsSummaryProductButton : MonoBehaviour
    {
        [SerializeField] private Image productIcon = default;
        [SerializeField] private TextMeshProUGUI productName = default;
        [SerializeField] private TextMeshProUGUI scoreInPercent = default;
        [SerializeField] private Image scoreLine = default;
        [SerializeField] private GUIStylesheet colorStylesheet = default;
        [SerializeField, Range(0, 1)] private float goodScoreThreshold = 0.75f;
        [SerializeField, Range(0, 1)] private float averageScoreThreshold = 0.5f;
        [SerializeField] private Image missingIcon = default;

        /// <summary>
        /// Raised by PerformOnSelect; listeners added through SetData accumulate.
        /// </summary>
        public event System.Action OnSelect;

        public void PerformOnSelect()
        {
            OnSelect?.Invoke();
        }

        public void SetData(int productID, float score, System.Action actionToPerformOnSelect = null)
        {
            SetProductIcon(productID);
            SetComponentName(productID);
            SetProductScore(score);

            // Adds to the event, so each SetData call keeps the earlier handlers; a null action
            // adds nothing.
            OnSelect += actionToPerformOnSelect;
        }

        public void SetProductIcon(int productID)
        {
            var productIconSprite = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productID).icon;
            SetProductIcon(productIconSprite);
        }

        public void SetProductIcon(Sprite sprite)
        {
            productIcon.sprite = sprite;
        }

        /// <summary>
        /// The name key is "product_" followed by the ID, e.g. ID 12 reads the key product_12.
        /// </summary>
        public void SetComponentName(int productID)
        {
            productName.text = Localization.Get("product_" + productID);
        }

        public void SetProductName(string locID)
        {
            productName.text = Localization.Get(locID);
        }

        /// <summary>
        /// The score is a fraction: 0.83 shows as 83 % with the P0 format (spacing depends on
        /// culture) and fills the bar to 83%.
        /// </summary>
        public void SetProductScore(float score)
        {
            // -1 marks a missing score, so the percentage is hidden and the missing icon is shown.
            if (score == -1)
            {
                scoreInPercent.gameObject.SetActive(false);
                missingIcon.gameObject.SetActive(true);
            }
            else
            {
                scoreInPercent.gameObject.SetActive(true);
                missingIcon.gameObject.SetActive(false);
                scoreInPercent.text = score.ToString("P0");
            }

            // Image.fillAmount is clamped to 0..1, so the -1 marker gives an empty bar.
            scoreLine.fillAmount = score;

            SetColors(score);
        }

        /// <summary>
        /// With the default thresholds, 0.8 takes the normal color, 0.6 the highlight color, and
        /// 0.4 or the -1 marker the error color.
        /// </summary>
        private void SetColors(float score)
        {
            if (score >= goodScoreThreshold)
            {
                scoreLine.color = colorStylesheet.normalColor;
                scoreInPercent.color = colorStylesheet.normalColor;
            }
            else if (score >= averageScoreThreshold)
            {
                scoreLine.color = colorStylesheet.highlightColor;
                scoreInPercent.color = colorStylesheet.highlightColor;
            }
            else
            {
                scoreLine.color = colorStylesheet.errorColor;
                scoreInPercent.color = colorStylesheet.errorColor;
            }
        }
    }
}
