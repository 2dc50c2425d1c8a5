/*
 * Holds one summary row's localization key, sprite and count as an immutable value. The row
 * component shows it as the icon and a label whose prefix is the count followed by x.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Customers {
    public readonly struct RecipeSummaryElementData {
        public readonly string locId;
        public readonly Sprite icon;
        public readonly int count;

        public RecipeSummaryElementData(string locId, Sprite icon, int count) {
            this.locId = locId;
            this.icon = icon;
            this.count = count;
        }
    }

    public class GUIRecipeSummaryElement : UnityEngine.MonoBehaviour {
        [SerializeField] private Image icon;
        [SerializeField] private AutoLocalizedTextMeshProUGUI label;

        public void SetData(RecipeSummaryElementData dataElement) {
            icon.sprite = dataElement.icon;
            // For example, a count of 2 gives the prefix "2x " before the localized name.
            label.Prefix = $"{dataElement.count}x ";
            label.text = dataElement.locId;
        }
    }
}
