/*
 * Chooses the existing list element that a poured target product should join. For a sushi part, a
 * match must be active, share its target id, and display a sushi part that the helper judges
 * equivalent. Other parts fall back to the base matching.
 */
using System.Linq;
using Baking.GUI.Hovers;
using LanleTix;

namespace Sushi.GUI.Hovers
{
public class GUISushiPouringAutoHover : PouringAutoHover
{
    protected override PouringAutoHoverElement GetMatchingListElement(ProductPart targetProduct)
    {
        if (targetProduct is SushiProductPart targetSpp)
        {
            // FirstOrDefault returns null when nothing matches; sushi parts do not fall back to
            // the base lookup.
            return lstElements.FirstOrDefault(x =>
                    x.Active &&
                    x.TargetProducts.id == targetProduct.ID &&
                    x.DisplayedProduct is SushiProductPart displayedSpp
                    && SushiContainerHoverHelpers.AreSushiProductPartsEquivalentForHoverList(displayedSpp, targetSpp));
        }

        return base.GetMatchingListElement(targetProduct);
    }
}
}
