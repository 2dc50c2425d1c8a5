/*
 * Estimates cutting time as slice count times the product's gram weight times a configured
 * multiplier, or returns 1 when no sliced-product entry matches.
 */
using UnityEngine;

namespace Pizza
{
    public static class SlicedProductsHelper
    {
        public static float GetProductCuttingTime(int productID, BemarInsidesType productType, int productSlicesCount)
        {
            if (Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(productID, productType, out var slicedProduct))
            {
                return productSlicesCount * slicedProduct.GramsWeight * Game.Configurations.Pizza.SlicedProducts.CuttingVolumePointsTimeMultipler;
            }

            return 1f;
        }
    }
}
