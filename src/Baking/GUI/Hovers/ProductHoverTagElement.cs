/*
 * Fills one hashtag row: it sets the strength icon, writes a small '#' before the localized
 * hashtag name, and colors the text by intensity from the hashtag configuration.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using TMPro;

namespace Baking.GUI.Hovers
{
    public class ProductHoverTagElement : MonoBehaviour
    {
        [SerializeField] private Image strengthIcon;
        [SerializeField] private TextMeshProUGUI tagName;
        [SerializeField] private Color lowIntensityColor, highIntensityColor;

        private string hashFormat = "<size={0}>#</size>";

        public void SetData(Sprite icon, string tag, float intensity)
        {
            strengthIcon.sprite = icon;
            // The '#' is sized at 87.5% of the label font and formatted with the invariant culture
            // so the rich-text size uses a dot: font size 20 gives <size=17.5>#</size>.
            tagName.text = string.Format(CultureInfo.InvariantCulture, hashFormat, tagName.fontSize * 0.875f) + Localization.GetBakingHashtag(tag);

            tagName.color = Game.Configurations.Baking.HashtagsConfiguration.GetStrengthColor(intensity);
        }
    }
}
