/*
 * Fills one row from a parcel element by looking up its price entry, showing its icon,
 * localization id, quantity and row price, and setting the highlight. Every reference is optional
 * and is skipped when unassigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.CookBay
{
    /// <summary>
    /// One item row of a parcel's details: icon, name, quantity and the price of the whole row.
    /// </summary>
    public class OrderDetailsElement : MonoBehaviour
    {
        [SerializeField] private Image productIcon;
        [SerializeField] private AutoLocalizedTextMeshProUGUI productName;
        [SerializeField] private TextMeshProUGUI quantityText;
        [SerializeField] private TextMeshProUGUI priceText;
        [SerializeField] private GameObject highlight;
        [SerializeField] private GameObject separator;

        public void SetData(global::Parcel.ParcelElementData data, bool highlighted)
        {
            ICost cost = Game.Configurations.Common.Prices.GetContent(data.PriceData);

            // The icon changes only when GetIcon succeeds; otherwise the previous sprite stays. A
            // null icon hides the image.
            if (productIcon != null && PresentationUtils.GetIcon(cost, out var icon, out _))
            {
                productIcon.sprite = icon;
                productIcon.enabled = icon != null;
            }

            if (productName != null)
            {
                productName.text = data.PriceData.LocID;
            }

            if (quantityText != null)
            {
                quantityText.text = $"x{data.Quantity}";
            }

            if (priceText != null)
            {
                // The unit price times the quantity, cut to a whole number toward zero: 2.5 × 3 =
                // 7.5 shows "7".
                priceText.text = ((int)(data.PriceData.Price * data.Quantity)).ToString();
            }

            highlight?.SetActive(highlighted);
        }

        public void ToggleSeparator(bool active)
        {
            separator?.SetActive(active);
        }
    }
}
