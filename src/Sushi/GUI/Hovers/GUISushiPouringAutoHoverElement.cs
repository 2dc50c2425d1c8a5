/*
 * Overrides a pouring hover row so that a displayed part supplies its part-specific name key. When
 * that part's tempura component reports tempura, the tempura override icon is shown instead.
 * Without a displayed part, both name and icon use the base behaviour.
 */
using Baking.GUI.Hovers;
using UnityEngine;
using LanleTix;

namespace Sushi.GUI.Hovers
{
public class GUISushiPouringAutoHoverElement : PouringAutoHoverElement
{
    protected override void SetProductNameText(int id)
    {
        if (displayedProduct != null)
        {
            // The id argument is ignored while a displayed part exists.
            productName.text = SushiPresentationUtils.GetProductPartLocKey(displayedProduct);
        }
        else
        {
            base.SetProductNameText(id);
        }
    }

    protected override void SetProductIcon()
    {
        // With a displayed part in tempura, its override icon replaces the group icon.
        if (displayedProduct != null)
        {
            SushiProductTempura tempura = displayedProduct.GetComponent<SushiProductTempura>();
            
            if (tempura != null && tempura.HasTempura)
            {
                // The override icon is looked up from the displayed part's product id.
                targetProductIcon.sprite = SushiPresentationUtils.GetTempuraOverrideIcon(displayedProduct.stats.productID);
            }
            else
            {
                base.SetProductIcon();
            }
        }
        else
        {
            base.SetProductIcon();
        }
    }
}
}
