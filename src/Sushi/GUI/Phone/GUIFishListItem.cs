/*
 * Fills a fish shop row: on top of the shared row setup, it looks up the supplier for the item's
 * price id and shows that supplier's icon and the belt color tied to that supplier.
 */
using Sushi.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone
{
    public class GUIFishListItem : GUIShopListItem<ProductListItemData>
    {
        [Header("Fish item")] [SerializeField] Image fishermanImage;
        [SerializeField] Image beltImage;

        protected override void ApplyValues(int index, ProductListItemData data)
        {
            base.ApplyValues(index, data);

            var progression = Game.Configurations.Sushi.Progression;
            // With no matching supplier, both images keep their previous sprite and color.
            if (progression.TryGetSupplierByFish(data.PriceData.Id, out var supplier))
            {
                fishermanImage.sprite = supplier.Icon;

                progression.TryGetBeltBySupplier(supplier.Id, out var belt);
                var beltColor = progression.GetBeltColor(belt);
                beltImage.color = beltColor;
            }
        }
    }
}
