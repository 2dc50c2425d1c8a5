/*
 * Turns a dough's id-to-milliliter ingredient map into ProductPartStats entries. The batter id and
 * ids with no product are skipped. Products with baking stats get their milliliters converted to
 * product quantity, and other products keep the milliliter value as their quantity.
 */
using System.Collections.Generic;
using System.Linq;

namespace Baking
{
    public static class RawDoughExtensions
    {
        public static List<ProductPartStats> TransformIngredientsToProductStats(this IRawDough dough)
            => GetStatsFromInredientsDictionary(dough.DoughIngredients);

        public static List<ProductPartStats> GetStatsFromInredientsDictionary(this Dictionary<int, float> ingredients)
        {
            var toRet = new List<ProductPartStats>();
            foreach (var data in ingredients)
            {
                if (data.Key == Game.Configurations.Baking.Common.BatterID)
                    continue;

                ProductGroup product = Game.Configurations.Common.Products.AllProducts.FirstOrDefault(p => p.id == data.Key);
                if (product != null)
                {
                    // Stats for an amount of 1 give the volume of one unit of the product.
                    // Milliliters divided by that volume gives a unit count. For example, 50 ml
                    // over 100 ml per unit with quantity 2 gives 2*0.5 = 1.
                    BakingProductStats infoStats = BakingProductStats.GetBakingProductStats(data.Key, 1f);
                    if (product.type.IsProduct() && infoStats != null)
                    {
                        toRet.Add(product.stats.CloneToPartStats(data.Key, product.type, 
                            product.stats.quantity * (data.Value / infoStats.Volume)));

                    }
                    else
                        toRet.Add(product.stats.CloneToPartStats(data.Key, product.type, data.Value));

                }
            }

            return toRet;
        }
    }
}
