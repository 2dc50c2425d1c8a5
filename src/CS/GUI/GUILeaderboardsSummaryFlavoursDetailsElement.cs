/*
 * One flavour row: an icon, a localized name, and either a colored percentage or, when the flavour
 * is unwanted, an unwanted marker in its place.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    class GUILeaderboardsSummaryFlavoursDetailsElement : MonoBehaviour
    {
        [SerializeField] private Image flavourIcon = default;
        [SerializeField] private Image unwantedIcon = default;
        [SerializeField] private TextMeshProUGUI nameLabel = default;
        [SerializeField] private TextMeshProUGUI percentageLabel = default;
        [SerializeField] private ProductScoreColorCollection productScoreColorCollection = default;

        /// <summary>
        /// Each UI reference is optional and is skipped when unassigned.
        /// </summary>
        public void Present(Sprite icon, string nameLocalizationKey, bool isUnwanted, int flavourPercentageScore)
        {
            if (flavourIcon != null)
            {
                flavourIcon.sprite = icon;
            }

            if (nameLabel != null)
            {
                nameLabel.text = Localization.Get(nameLocalizationKey);
            }

            if (unwantedIcon != null)
            {
                unwantedIcon.gameObject.SetActive(isUnwanted);
            }

            if (percentageLabel != null)
            {
                // An unwanted flavour hides the percentage, but its text and color are still
                // written.
                percentageLabel.gameObject.SetActive(!isUnwanted);
                percentageLabel.text = string.Format("{0}%", flavourPercentageScore);
                // The color comes from the collection's percentage bands;
                // productScoreColorCollection is read whenever the percentage label is assigned.
                percentageLabel.color = productScoreColorCollection.GetColorByPercentageScore(flavourPercentageScore);
            }
        }
    }
}
