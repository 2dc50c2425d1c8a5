/*
 * Derives a product's usability flags for tempura, maki, nigiri and sashimi from sushi
 * configuration lookups and a few fixed product IDs. Each flag is computed on its own, and all are
 * OR-ed into one ProductUsability value.
 */
using System.Linq;
using Configuration;

namespace Sushi
{
    public static class SushiProductUsabilityHelper
    {
        public static ProductUsability GetUsabilityFlags(int productId)
        {
            // Nigiri accepts anything placeable on nigiri, cooked rice, anything usable in
            // sashimi, and two fixed IDs. ID 6064 is excluded here and from maki, but the tempura
            // and sashimi flags do not check it.
            var isUsableInNigiri = (CanProductBePlacedOnNigiri(productId) ||
                                    productId == 6048 ||
                                    Game.Configurations.Sushi.Rice.IsCookedRice(productId) ||
                                    IsProductUsableInSashimi(productId) ||
                                    productId == 6039) &&
                                    productId != 6064;
            
            var isUsableInSashimi = IsProductUsableInSashimi(productId);
            var isUsableInTempura = Game.Configurations.Sushi.Tempura.IsProductTempurable(productId);

            // In the fast-cut clause && binds tighter than ||, so found fast-cut data counts only
            // when its result is a maki cut. Short-circuiting means fastCutProductData is read
            // only after TryFindFastCutData returns true.
            var isUsableInMaki = (Game.Configurations.Sushi.SushiCutProducts.IsMakiCut(productId) ||
                                  Game.Configurations.Sushi.SushiCutProducts.IsPreparedProduct(productId) ||
                                  Game.Configurations.Sushi.SushiCutProducts.CanProductBeCutIntoMakiCuts(productId) ||
                                  Game.Configurations.Sushi.SlicedProducts.IsMatchingProduct(productId) ||
                                  Game.Configurations.Sushi.SlicedProducts.IsProductValidForCutting(productId, out _) ||
                                  Game.Configurations.Sushi.SushiCutProducts.TryFindFastCutData(productId, out var fastCutProductData) && fastCutProductData.resultIsMakiCut ||
                                  productId == 6002 ||
                                  productId == 6057 ||
                                  Game.Configurations.Sushi.Rice.IsCookedRice(productId)) &&
                                  productId != 6064;
            // Flags are combined, so one product can suit several dishes; None is the result
            // when none apply.
            return ProductUsability.None |
                   (isUsableInTempura ? ProductUsability.Tempura : ProductUsability.None) |
                   (isUsableInMaki ? ProductUsability.Maki : ProductUsability.None) |
                   (isUsableInNigiri ? ProductUsability.Nigiri : ProductUsability.None) |
                   (isUsableInSashimi ? ProductUsability.Sashimi : ProductUsability.None);
        }

        /// <summary>
        /// True when the product can be cut into sashimi cuts, or when it has fast-cut data whose
        /// result is a sashimi cut.
        /// </summary>
        private static bool IsProductUsableInSashimi(int productId)
        {
            return Game.Configurations.Sushi.SushiCutProducts.CanProductBeCutIntoSashimiCuts(productId) || 
                   (Game.Configurations.Sushi.SushiCutProducts.TryFindFastCutData(productId, out var fastCutProductData) &&
                    fastCutProductData.resultIsSashimiCut);
        }

        /// <summary>
        /// True for sashimi cuts and for IDs in the nigiri configuration's list of other placeable
        /// products.
        /// </summary>
        public static bool CanProductBePlacedOnNigiri(int productId)
        {
            return Game.Configurations.Sushi.SushiCutProducts.IsSashimiCut(productId) ||
                   Game.Configurations.Sushi.Nigiri.OtherProductsPlaceableOnNigiri.Contains(productId);
        }
    }
}
