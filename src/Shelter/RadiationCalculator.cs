/*
 * Computes a radiation score for a recipe, container, product part or part stats. It collects
 * distinct product IDs from their flavours and their own products, drops derivative products and
 * sums each remaining ID's configured radioactivity. It also turns the gap between a dish's
 * radiation and a faction's radiation into a signed change using configured impact ranges. The
 * Calculate overloads share static scratch lists that are cleared after each call, so calls must
 * not overlap.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Shelter
{
    public static class RadiationCalculator
    {
        public static int FactionRadiationChange(int dishRadiation, int factionRadiation)
        {
            int diff = Mathf.Abs(dishRadiation - factionRadiation);

            var radiationImpacts = Game.Configurations.Shelter.Factions.DishRadiationImpacts;

            // Dish 2 and faction 5 give a diff of 3. The first impact range holding 3 supplies the
            // size, negated because the dish is lower. With no matching range the result is 0.
            for (int i = 0; i < radiationImpacts.Count; i++)
            {
                var impact = radiationImpacts[i];
                if (diff >= impact.RadiationDiffMin && diff <= impact.RadiationDiffMax)
                {
                    return impact.RadiationChange * (dishRadiation < factionRadiation ? -1 : 1);
                }
            }

            return 0;
        }

        public static int Calculate(Recipe recipe)
        {
            return Calculate(recipe.GetRecipeNeededProducts(true));
        }

        private static List<ProductPart> partCache = new List<ProductPart>();
        private static List<int> idCache = new List<int>();

        public static int Calculate(Container container)
        {
            // IDs from every part and from the container's own virtual stats go into one
            // deduplicated list before the sum.
            container.GetPartsRecursive(partCache);

            foreach (var part in partCache)
            {
                AddProductIds(part, idCache);
            }
            foreach (var partStats in container.virtualProductPartStats)
            {
                AddProductIds(partStats, idCache);
            }
            int result = Calculate(idCache);

            partCache.Clear();
            idCache.Clear();

            return result;
        }

        public static int Calculate(ProductPart part)
        {
            if (part == null)
                return 0;

            AddProductIds(part, idCache);
            int result = Calculate(idCache);

            idCache.Clear();

            return result;
        }
        
        public static int Calculate(ProductPartStats partStats)
        {
            if(partStats == null)
                return 0;
            
            AddProductIds(partStats, idCache);
            int result = Calculate(idCache);
            
            idCache.Clear();
            
            return result;
        }

        public static int GetProductRadioactivity(int productId)
        {
            // IDs with no product config fall back to the default radioactivity.
            var data = Game.Configurations.Shelter.Products.GetProductConfig(productId);

            if (data != null)
                return data.RadiationLevel;

            return Game.Configurations.Shelter.Products.DefaultRadioactivity;
        }

        private static void AddProductIds(ProductPart part, List<int> productIds)
        {
            // The part's own stats are added to its virtual stats for the loop so that one pass
            // covers both, then removed so the part is left as it was.
            part.virtualProductPartStats.Add(part.stats);

            foreach (var stats in part.virtualProductPartStats)
            {
                AddProductIds(stats, productIds);
            }

            part.virtualProductPartStats.Remove(part.stats);
        }

        private static void AddProductIds(ProductPartStats partStats, List<int> productIds)
        {
            const float minAmount = 0.1f;

            foreach (var flavor in partStats.takenFlavours)
            {
                // Flavours at or below 0.1 are ignored, and each ID is added only once.
                if(flavor.Value <= minAmount)
                    continue;

                if (productIds.Contains(flavor.Key))
                    continue;

                productIds.Add(flavor.Key);
            }

            if (!productIds.Contains(partStats.productID))
                productIds.Add(partStats.productID);
        }

        /// <summary>
        /// Working from the end, any product whose group names a melted product ID removes one
        /// earlier occurrence of that ID. For example, [4, 9] becomes [9] when 9's melted ID is 4.
        /// i is decremented because the removal shifts the current item down by one.
        /// </summary>
        private static void FilterDerivativeProducts(List<int> productIds)
        {
            for (int i = productIds.Count - 1; i >= 0; i--)
            {
                int productId = productIds[i];
                var productGroup = ProductsManager.Me.GetProductGroup(productId);

                if (productGroup != null)
                {
                    int derivativeProductId = productGroup.stats.meltedProductID;

                    if (derivativeProductId > 0)
                    {
                        for (int j = i - 1; j >= 0; j--)
                        {
                            if (productIds[j] == derivativeProductId)
                            {
                                productIds.RemoveAt(j);
                                i--;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private static int Calculate(List<int> productIds)
        {
            // Filters in place, so the scratch list passed in is changed before the sum.
            FilterDerivativeProducts(productIds);

            int rad = 0;

            for (int i = 0; i < productIds.Count; i++)
            {
                rad += GetProductRadioactivity(productIds[i]);
            }

            return rad;
        }
    }
}
