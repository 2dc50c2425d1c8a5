/*
 * Helpers that turn baking ingredient stats into kneading decisions, dough ingredient lists,
 * spiced loose products, fluid mixtures and spawned raw dough. TryKnead decides what kneading
 * yields. KneadDough spawns the dough object, merges duplicate ingredients through
 * CalculateDoughIngriedients and plays a scale-in through TransformScale. Thresholds, template IDs
 * and evaluation rules come from Game.Configurations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using LanleTix;

namespace Baking
{
    public static class BakingRawDoughExtensions
    {
        public static bool IsMinimumPercentageOfBindingProducts(this List<BakingProductStats> bakingStats)
        {
            // A list with no binding ingredient fails outright. Otherwise binding volume is taken
            // as a fraction of all volume: 30 ml of binding in 120 ml total gives 0.25, which is
            // compared with the configured minimum.
            if (!bakingStats.Any(stat => stat.IsBinding))
                return false;

            float totalVolume = bakingStats.Sum(stat => stat.Volume);
            float totalBindingVolume = bakingStats.Where(stat => stat.IsBinding).Sum(bindingStat => bindingStat.Volume);

            return totalBindingVolume / totalVolume >= Game.Configurations.Baking.Common.CheckoutAttributes.MinimumPercentageOfBindingProducts;
        }

        public static bool CanKneadWithAttachment(this KneadingMachineTool attachment, List<BakingProductStats> bakingStats)
        {
            // Both bounds are inclusive: a consistency equal to the attachment's lower or upper
            // check still passes.
            float consistency = DoughStats.CalculateConsistencyValue(bakingStats);
            if (consistency > attachment.UpperConsistencyCheck)
                return false;
            if (consistency < attachment.LowerConsistencyCheck)
                return false;
            return true;
        }

        public static List<RawDough.IngredientVolumeData> CalculateDoughIngriedients(this List<BakingProductStats> bakingStats)
        {
            List<RawDough.IngredientVolumeData> doughIngriedients = new List<RawDough.IngredientVolumeData>();
            foreach (BakingProductStats doughIngredient in bakingStats)
            {
                // Entries with the same product ID are merged by summing volume, in first-seen
                // order, and the found entry is updated in place. For example, flour 100, water 50
                // and flour 20 yield flour 120 and water 50.
                RawDough.IngredientVolumeData foundIngredient = doughIngriedients.Find(x => x.IngredientID == doughIngredient.ProductID);
                if (foundIngredient != null)
                    foundIngredient.IngredientMilliliters += doughIngredient.Volume;
                else
                    doughIngriedients.Add(new RawDough.IngredientVolumeData(doughIngredient.ProductID, doughIngredient.Volume));
            }

            return doughIngriedients;
        }

        public static void CreateSemiProcessedProduct(List<BakingProductStats> bakingStats)
        {
            // The returned ID is -1 when the stats match no semi-processed product. A matching
            // product group is only logged here, with its localized name and type.
            int productID = Game.Configurations.Baking.SemiProcessedProducts.IsSemiProcessedProduct(bakingStats);
            ProductGroup productGroup = Game.Configurations.Common.Products.AllProducts.FirstOrDefault(group => group.id == productID);
            
            if (productGroup != null)
                Debug.Log($"Shoould create: {Localization.Get(productGroup)} | {productGroup.type}");
        }

        public static List<ProductPartStats> MixLooseProductsAndSpices(this List<ProductPartStats> inputProducts)
        {
            IEnumerable<ProductPartStats> spicesEnumerable = inputProducts.Where(prod => prod.type == ProductType.Spice);
            IEnumerable<ProductPartStats> looseProductsEnumerable = inputProducts.Where(prod => prod.type == ProductType.LooseProduct);

            // At least one spice and one loose product are needed; otherwise an empty list is
            // returned and nothing is changed.
            if (spicesEnumerable.Count() == 0 || looseProductsEnumerable.Count() == 0)
                return new List<ProductPartStats>();

            // Spices are split evenly among loose products. With 2 loose products and a spice
            // quantity of 0.4, each gets a taken taste of 0.4 × 0.5 × 100 = 20.
            float spicesProportion = 1f / looseProductsEnumerable.Count();
            foreach (ProductPartStats looseProduct in looseProductsEnumerable)
                AddSpicesToLooseProduct(looseProduct, spicesEnumerable, spicesProportion);

            // Returns the same loose-product objects, now modified, and leaves the spices out of
            // the result.
            return looseProductsEnumerable.ToList();
        }

        private static void AddSpicesToLooseProduct(ProductPartStats looseProduct, IEnumerable<ProductPartStats> spicesEnumerable, float proportion)
        {
            foreach (ProductPartStats spice in spicesEnumerable)
                looseProduct.AddTakenTaste(spice.productID, spice.quantity * proportion * 100f);
        }

        public static ProductPartStats CreateFluid(this List<ProductPartStats> productStats, bool isBatter = false)
        {
            // Blends all inputs into stats based on the configured mixture product; First throws
            // if no product group has MixtureID.
            ProductPartStats mixtureStats = ProductPartStatsExtensions.BlendProducts(productStats, Game.Configurations.Common.Products.AllProducts.First(group => group.id == Constants.Me.fluidInfos.MixtureID).stats, out float addedQuantity, GameLogicMode.Baking);
            if (isBatter)
            {
                List<BakingProductStats> bakingStats = BakingProductStatsExtensions.TransformToBakingStats(productStats);
                // For batter, the blended quantity is replaced by the dough's final volume, and
                // the batter ID is recorded as a taken taste with amount 0.
                mixtureStats.quantity = DoughStats.CalculateFinalVolume(bakingStats);
                mixtureStats.AddTakenTaste(Game.Configurations.Baking.Common.BatterID, 0f);
            }
            return mixtureStats;
        }

        public static void TransformScale(this RawDough rawDough, float startScaleDiff = 4, float blendingTime = 1)
        {
            // The dough starts smaller by startScaleDiff on every axis, kept within its minimum
            // and maximum scale. DoScale then runs over blendingTime toward VisualScale, read
            // after the override. For example, (5, 5, 5) with the default 4 starts at (1, 1, 1)
            // before clamping.
            Vector3 startScale = rawDough.VisualScale - new Vector3(startScaleDiff, startScaleDiff, startScaleDiff);
            startScale = startScale.Clamp(rawDough.DoughScaleData.MinimumScale, rawDough.DoughScaleData.MaximumScale);
            rawDough.OverrideVisualScale(startScale);

            rawDough.DoScale(rawDough.VisualScale, blendingTime);
        }
        
        public static RawDough KneadDough(this List<BakingProductStats> bakingStats, SpawnPoint where)
        {
            // Spawns a dummy from the dough template at the spawn point. If the object has no
            // RawDough component, null is returned and no ingredients or scaling are applied.
            RawDough rawDough = Game.KitchenServices.ObjectsFactory.CreateDummy(Game.Configurations.Baking.Common.DoughTemplateID, where, false, false).gameObject.GetComponent<RawDough>();
            if (rawDough != null)
            {
                rawDough.SetIngredients(CalculateDoughIngriedients(bakingStats));
                TransformScale(rawDough);
            }

            return rawDough;
        }

        public static KneadingResult TryKnead(this List<BakingProductStats> bakingStats)
        {
            int semiProcessedProductID = Game.Configurations.Baking.SemiProcessedProducts.IsSemiProcessedProduct(bakingStats);
            // Semi-processed recipes take precedence: any ID other than -1 returns here, before
            // the configured kneading evaluation runs.
            if (semiProcessedProductID != -1)
                return KneadingResult.SemiProcessedProduct;

            return Game.Configurations.Baking.Common.EvaluateKneadOutput(bakingStats);
        }
    }
}
