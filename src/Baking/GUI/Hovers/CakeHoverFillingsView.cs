/*
 * Shows a cake's summed fillings as a hover tab. The product-ID and amount pairs are sorted by
 * localized product name and then passed to a content panel, whose SetData fills one hover element
 * per pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking.GUI.Hovers
{
    public class CakeHoverFillingsView : ProductHoverTab
    {
        [SerializeField] private FillingsPanel fillingPanel;

        public void Show(List<KeyValuePair<int, float>> fillings)
        {
            Show();

            // The sort key is the localized text for "product_" followed by the ID, so the order
            // follows product names in the current language.
            fillingPanel.UpdateView(fillings.OrderBy(x => Localization.Get("product_" + x.Key)).ToList());
        }

        [Serializable]
        public class FillingsPanel : UIContentPanel<CakeHoverFillingsView, GUIHoverWindowElement,
            KeyValuePair<int, float>>
        {
            protected override void SetData(GUIHoverWindowElement uiElement, KeyValuePair<int, float> dataElement)
            {
                int productId = dataElement.Key;
                float count = dataElement.Value;
                ProductGroup product = ProductsManager.Me.GetProductGroup(productId);
                // Clears the parts and sets the count before calling Fill, so the element shows
                // the product group with this amount.
                uiElement.ProductParts = null;
                uiElement.Count = count;
                uiElement.Fill(product);
            }
        }
    }
}
