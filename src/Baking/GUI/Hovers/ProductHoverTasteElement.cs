/*
 * Fills one taste row with the group's localized name, its icon (hidden when the group has no
 * sprite) and its quantity as count text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Baking.GUI.Hovers
{
    public class ProductHoverTasteElement : MonoBehaviour
    {
        [SerializeField] private Image productIcon;
        [SerializeField] private AutoLocalizedTextMeshProUGUI productName;
        [SerializeField] private TextMeshProUGUI productQuantity;

        public void SetData(ProductGroup productGroup, float quantity)
        {
            productName.text = "product_" + productGroup.id;
            productIcon.sprite = productGroup.icon;
            productIcon.gameObject.SetActive(productIcon.sprite != null);
            // Quantity is rounded to a whole number first: 2.6 becomes 3, and 2.5 becomes 2
            // because Mathf.RoundToInt rounds halves to even.
            productQuantity.text = PresentationUtils.GetProductCountString(productGroup, Mathf.RoundToInt(quantity));
        }
    }
}
