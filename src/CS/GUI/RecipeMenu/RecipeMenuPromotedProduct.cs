/*
 * Shows one promoted-product tile with its icon, localized name, promotion state and filter
 * background.
 */
using RecipeMenu;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.RecipeMenu
{
    public class RecipeMenuPromotedProduct : MonoBehaviour
    {
        [Space(10)]
        [SerializeField] private Image promotedProductsBonusTypeImage;
        [SerializeField] private Image promotedProductsBonusTypeHighlightedImage;
        [SerializeField] private Image productImage;
        [SerializeField] private AutoLocalizedTextMeshProUGUI productName;
        [SerializeField] private Image tick;
        [SerializeField] private Image productFilteredBackground;

        public int ProductID { get; private set; }
        public bool IsPromoted { get; private set; }

        /// <summary>
        /// The normal and highlighted bonus images are mutually exclusive; the tick and IsPromoted
        /// follow the highlighted state.
        /// </summary>
        public void SetPromotedProductBonus(bool value)
        {
            promotedProductsBonusTypeImage.enabled = !value;
            promotedProductsBonusTypeHighlightedImage.enabled = value;
            tick.enabled = value;
            IsPromoted = value;
        }

        public void SetPromotedProduct(int productID)
        {
            var promotedProduct = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productID);

            // When no product group exists for the ID, the error is logged and the icon, name and
            // ProductID keep their previous values.
            if (promotedProduct == null)
            {
                Debug.LogError($"productGroupInfo is null, early return {productID}");
                return;
            }

            productImage.sprite = promotedProduct?.icon;
            // The name is looked up under a key built from the ID, for example product_12 for ID
            // 12.
            productName.text = Localization.Get($"product_{productID}");

            ProductID = productID;
        }

        public void SetFilterValue(bool desiredValue)
        {
            productFilteredBackground.gameObject.SetActive(desiredValue);
        }
    }
}
