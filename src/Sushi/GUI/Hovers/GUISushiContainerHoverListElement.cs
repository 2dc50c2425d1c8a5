/*
 * A single hover row. Fill asserts that the row is free, marks it in use, stores the quantity,
 * parts and mixture, writes the quantity text and passes product details to the base class's
 * FillProductInfo.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using LanleTix;

namespace Sushi.GUI.Hovers {
    public class GUISushiContainerHoverListElement : GUISushiHoverListElementBase {
        [SerializeField]
        TextMeshProUGUI quantityTextUGUI;

        public void Fill(ProductGroup productGroup, float quantityInKg) {
            Fill(new SushiContainerHoverRowData(productGroup, quantityInKg));
        }

        public void Fill(SushiContainerHoverRowData data) {
            LanleTix.Utils.Assert(IsFree);
            IsFree = false;

            Quantity = data.QuantityInKg;
            ProductParts = data.Parts;
            Mixture = data.Mixture;

            quantityTextUGUI.text = GetQuantityString(data.ProductGroup, Quantity);

            // A part count is passed only when the data asks for multiplicity; otherwise, or when
            // Parts is null, null is passed.
            FillProductInfo(data.ProductGroup, data.ProductPart, data.ShowMultiplicity ? data.Parts?.Count : null,
                data.TempuraData);
        }

        static string GetQuantityString(ProductGroup group, float quantityInKg)
        {
            // Liquids and spices show whole grams rounded up, so 0.0123 kg becomes 12.3 and then
            // 13; other products pass kilograms unchanged.
            return group.type.Is(ProductType.Liquid) || group.type.Is(ProductType.Spice)
                ? PresentationUtils.GetProductCountString(group, Mathf.Ceil(quantityInKg * 1000))
                : PresentationUtils.GetProductCountString(group, quantityInKg);
        }
    }
}
