/*
 * Builds SushiProductData from a product part, choosing the constructor by which of the tempura
 * and sliced-state components the part carries, so only parts with a sliced state are recorded as
 * cut and the cut's validity comes from that component.
 */
using UnityEngine;

namespace Sushi
{
    public static class SushiProductDataUtils
    {
        public static SushiProductData GetProductData(ProductPart productPart)
        {
            var tempura = productPart.GetComponent<SushiProductTempura>();
            var cut = productPart.GetComponent<SushiSlicedProductState>(); 
            
            if (tempura != null && cut != null)
            {
                return new SushiProductData(productPart.stats, tempura.CloneTempuraData(), cut.IsValid);
            }

            if (tempura != null)
            {
                return new SushiProductData(productPart.stats, tempura.CloneTempuraData());
            }

            if (cut != null)
            {
                return new SushiProductData(productPart.stats, cut.IsValid);
            }

            return new SushiProductData(productPart.stats);
        }
    }
}
