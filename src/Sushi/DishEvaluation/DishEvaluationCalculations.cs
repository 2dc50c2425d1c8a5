/*
 * Scores how closely a prepared sushi product matches its recipe and which preparation steps it
 * got wrong. All tolerances and penalty weights are read from the dish-evaluation configuration at
 * call time. Requirement checks report two flag sets: the requirements that applied, and the
 * subset that failed. This lets results for several products be merged with bitwise OR. Thermal,
 * mistake and mass penalties each subtract a tolerance before scaling, and the mistake and mass
 * ones also report whether a critical threshold was passed. The pairing helpers expect dish
 * products already sorted by product id and walk recipe records in the same id order, so both
 * lists line up index by index.
 */
using UnityEngine.Pool;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix.WILinq;

namespace Sushi.DishEvaluation
{
    public static class DishEvaluationCalculations
    {
        /// <summary>
        /// Resolved on every access, so methods that need several values copy it to a local once.
        /// </summary>
        private static SushiDishEvaluationConfigurationData Config => Game.Configurations.Sushi.DishEvaluation.ConfigData;

        public static float CalculateThermalPenalty(SushiRecipeProductData recipeData, SushiProductData dishData)
        {
            // The summed out-of-tolerance difference is scaled linearly by the configured thermal
            // penalty weight.
            return CalculateThermalDifference(recipeData, dishData.ProductPartStats) * Config.ScorePenalties.ThermalPenalty;
        }

        public static float CalculateThermalDifference(SushiRecipeProductData sushiRecipeProductData, ProductPartStats productPartStats)
        {
            // Since we do not experimentally know the goodness of the food in the recipe,
            // we assume it to be the same as in the world.
            // Therefore, the default goodness of the food in the world is zero. This way,
            // it is easy to calculate the cost of the food without setting its goodness only 
            // through specially allocated serialized fields.

            float result = 0;
            // The tolerance is applied to each goodness type separately, not to the total, and
            // only the part of each difference beyond it counts.
            float acceptableTolerance = Config.ScoreTolerances.ThermalTolerance;
            foreach (GoodnesType goodnessType in GoodnessTypes.Array)
            {
                float neededValue = 0;
                // A goodness type the recipe does not list is compared against zero, so any of it
                // in the dish counts against it. Example: tolerance 0.1, required 0.5 and measured
                // 0.8 give a difference of 0.3 and add 0.2; a measured 0.55 adds nothing.
                if (sushiRecipeProductData.TryFindSpecificThermalData(goodnessType, out var specificThermalData))
                    neededValue = specificThermalData.RequiredValue;

                float realGoodness = productPartStats.thermalGoodness.GetAverageValue(goodnessType);
                float thermalDifference = Mathf.Abs(neededValue - realGoodness);

                if (thermalDifference > acceptableTolerance)
                    result += thermalDifference - acceptableTolerance;
            }

            return result;
		}

        public static void CheckRequirements(List<SushiProductData> sushiProductDataCollection, 
            out RequirementType requirementsChecked, out RequirementType requirementsFailed)
        {
            // Both outputs are flag unions, so an empty list reports nothing checked and nothing
            // failed.
            requirementsChecked = 0;
            requirementsFailed = 0;

            foreach (SushiProductData sushiProductData in sushiProductDataCollection)
            {
                // A requirement counts as failed for the group if it fails for any single product
                // in it.
                CheckRequirements(sushiProductData, out RequirementType currentChecked, out RequirementType currentFailed);
                requirementsChecked |= currentChecked;
                requirementsFailed |= currentFailed;
            }
        }

        public static void CheckRequirements(
            SushiProductData sushiProductData,
            out RequirementType requirementsChecked, 
            out RequirementType requirementsFailed)
        {
			// Each check adds only the requirements that apply to this product, and sets failed
			// flags only among those it checked, so the failed set is always a subset of the
			// checked set.
			requirementsChecked = 0;
			requirementsFailed = 0;

            CheckProductCutRequirements(sushiProductData, out RequirementType cutRequirementsChecked, out RequirementType cutRequirementsFailed);
            requirementsChecked |= cutRequirementsChecked;
            requirementsFailed |= cutRequirementsFailed;

            CheckTempuraRequirements(sushiProductData.TempuraData, sushiProductData.ProductPartStats, out RequirementType tempuraRequirementsChecked, out RequirementType tempuraRequirementsFailed);
            requirementsChecked |= tempuraRequirementsChecked;
            requirementsFailed |= tempuraRequirementsFailed;

            CheckRiceRequirements(sushiProductData.ProductId, out RequirementType riceRequirementsChecked, out RequirementType riceRequirementsFailed);
            requirementsChecked |= riceRequirementsChecked;
            requirementsFailed |= riceRequirementsFailed;
        }

        public static void CheckProductCutRequirements(SushiProductData sushiProductData, out RequirementType requirementsChecked, out RequirementType requirementsFailed)
        {
            requirementsChecked = 0;
            requirementsFailed = 0;

            // Uncut products are not judged on cut quality at all, rather than being counted as
            // passing it.
            if (sushiProductData.IsCut) 
            {
                requirementsChecked |= RequirementType.ProperCut;
                if (!sushiProductData.IsValidCut)
                    requirementsFailed |= RequirementType.ProperCut;
            }
        }

        public static void CheckTempuraRequirements(SushiProductTempuraData tempuraData, ProductPartStats productPartStats, 
            out RequirementType requirementsChecked, out RequirementType requirementsFailed)
        {
            requirementsChecked = 0;
            requirementsFailed = 0;

            // Using either flour or tempura brings all four frying requirements into play; a
            // product with neither is not judged on them.
            if (tempuraData.hasFlour || tempuraData.hasTempura)
            {
                requirementsChecked |= RequirementType.FlourBeforeTempura;
                requirementsChecked |= RequirementType.TempuraConsistency;
                requirementsChecked |= RequirementType.TempuraTemperature;
                requirementsChecked |= RequirementType.ExcessOilDrained;

                if (!tempuraData.hasFlour)
                    requirementsFailed |= RequirementType.FlourBeforeTempura;

                if (!tempuraData.hasCorrectTemperature)
                    requirementsFailed |= RequirementType.TempuraTemperature;

                if (!tempuraData.isPerfect)
                    requirementsFailed |= RequirementType.TempuraConsistency;

                // Compares the recorded oil-drain frying values with the product's current average
                // frying values. A difference in either frying type fails the requirement, and
                // failing on both still sets the single flag once.
                if (!Mathf.Approximately(tempuraData.oilDrainThermalFrying, productPartStats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying)))
                    requirementsFailed |= RequirementType.ExcessOilDrained;
                if (!Mathf.Approximately(tempuraData.oilDrainThermalDeepFrying, productPartStats.thermalGoodness.GetAverageValue(GoodnesType.ThermalDeepFrying)))
                    requirementsFailed |= RequirementType.ExcessOilDrained;
            }
        }

        public static void CheckRiceRequirements(int productId, out RequirementType requirementsChecked, out RequirementType requirementsFailed)
        {
            requirementsChecked = 0;
            requirementsFailed = 0;

            // Rinsing and seasoning are checked only for products that count as cooked rice.
            if (DishEvaluationMethods.IsCookedRice(productId))
            {
                requirementsChecked |= RequirementType.RiceRinsed;
                requirementsChecked |= RequirementType.RiceSeasoned;

                if (!DishEvaluationMethods.IsRinsedRice(productId))
                    requirementsFailed |= RequirementType.RiceRinsed;

                if (!DishEvaluationMethods.IsSeasonedRice(productId))
                    requirementsFailed |= RequirementType.RiceSeasoned;
            }
        }

        public static float CalculateMistakesInArtPenalty(int mistakesCount, out bool isCriticalError)
        {
            SushiDishEvaluationConfigurationData config = Config;
            float penaltyPerMistake = config.ScorePenalties.MistakePenalty;
            int errorCountTolerance = config.ScoreTolerances.MistakesCountTolerance;
            int errorCountToCriticalError = config.ScoreTolerances.MistakesCountToCriticalError;

            // Fewer mistakes than the tolerance cost nothing and are never critical. Example:
            // tolerance 2, penalty 5 and critical threshold 4 turn 5 mistakes into (5 - 2) * 5 =
            // 15, and the result is critical because 5 > 4. Exactly at the tolerance the penalty
            // is zero, but the critical flag is still computed.
            if (mistakesCount < errorCountTolerance)
            {
                isCriticalError = false;
                return 0;
            }

            isCriticalError = mistakesCount > errorCountToCriticalError;

            mistakesCount -= errorCountTolerance;
            return mistakesCount * penaltyPerMistake;

        }

        public static float CalculateMassPenalty(float currentMass, float requiredMass, out bool isCriticalError)
        {
            SushiDishEvaluationConfigurationData config = Config;
            float penaltyPerMassPercent = config.ScorePenalties.MassPenalty;
            float percentageTolerance = config.ScoreTolerances.MassPercentageTolerance;
            float massValueTolerance = config.ScoreTolerances.MassValueTolerance;
            float diff = Mathf.Abs(currentMass - requiredMass);

            // Difference relative to the required mass, in percent. Example: required 100 and
            // current 112 give a diff of 12, which is 12 percent.
            float diffPercentage = (diff / requiredMass) * 100;
            // Meeting either tolerance is enough, so a small absolute difference passes even when
            // its percentage is large.
            if (diff < massValueTolerance || diffPercentage < percentageTolerance)
            {
                isCriticalError = false;
                return 0;
            }

            float errorPercentageToCriticalError = config.ScoreTolerances.MassPercentageDifferenceToCriticalError;
            isCriticalError = diffPercentage > errorPercentageToCriticalError;

            // Continuing the example with a 5 percent tolerance, the penalty is (12 - 5) times the
            // per-percent weight; the absolute tolerance plays no part here.
            return (diffPercentage - percentageTolerance) * penaltyPerMassPercent;
        }

        public static bool ReachedEvaluationRejectionThermals(ProductPartStats productPartStats)
        {
            SushiDishEvaluationConfigurationData config = Config;

            foreach (GoodnesType goodnessType in GoodnessTypes.Array)
            {
                // A single goodness type reaching the threshold is enough to reject, because types
                // are not summed.
                if (productPartStats.thermalGoodness.GetAverageValue(goodnessType) >= config.DishEvaluationRejectionThermalThreshold)
                    return true;
            }

            return false;
        }

        public static float CalculateMakiPortionPreferredMass(int baseProductId, IReadOnlyList<SushiProductData> makiProducts)
        {
            // Looks up the number of ingredients in this maki, then the number of pieces the roll
            // is cut into for that ingredient count.
            int numberOfProductsInMaki = Game.Configurations.Sushi.SushiMaki.GetMakiProductCountByProductId(baseProductId);
            int numberOfCutProducts = Game.Configurations.Sushi.MakiCuts.GetNumberOfCutProductsForNumberIngredients(numberOfProductsInMaki);

            float totalWeight = 0;
            // Uses each product's recipe mass, not its actual quantity, so the result is the ideal
            // mass of one piece. Example: products of 60, 40 and 20 cut into 6 pieces give 20 per
            // piece.
            foreach (SushiProductData makiProduct in makiProducts.ToStructEnumerator())
                totalWeight += SushiRecipe.GetRecipeProductMass(makiProduct.ProductId);

            return totalWeight / numberOfCutProducts;
        }

        public static void ExecuteOnEveryPair(
            IReadOnlyList<SushiRecipeProductRecord> recipeProductRecords,
            IReadOnlyList<SushiProductData> dishProductsSortedByProductId,
            Action<SushiRecipeProductData, SushiProductData> action)
        {
            // The pooled list goes back to the pool when the using block ends, so it must not
            // escape this method.
            using (ListPool<SushiRecipeProductData>.Get(out List<SushiRecipeProductData> sortedRecipeProducts))
            {
                // Each record is expanded into one entry per required unit, so a record needing 3
                // yields 3 identical entries that line up with 3 dish products.
                foreach (SushiRecipeProductRecord productRecord in recipeProductRecords.ToStructEnumerator())
                {
                    for (int i = 0; i < productRecord.RequiredCount; i++)
                        sortedRecipeProducts.Add(productRecord.ProductData);
                }

                // Sorting by product id mirrors the dish list's order, so index i on both sides
                // refers to the same kind of product.
                sortedRecipeProducts.Sort((x,y) => x.ProductId.CompareTo(y.ProductId));

                // The loop is driven by the dish count, so callers must supply matching totals,
                // which ProductsCollectionMatch checks.
                for (int i = 0; i < dishProductsSortedByProductId.Count; i++)
                {
                    SushiRecipeProductData recipeData = sortedRecipeProducts[i];
                    SushiProductData dishData = dishProductsSortedByProductId[i];

                    action?.Invoke(recipeData, dishData);
                }
            }
        }

        public static bool ProductsCollectionMatch(
            IReadOnlyList<SushiRecipeProductRecord> recipeProducts, 
            IReadOnlyList<SushiProductData> dishProductsSortedByProductId, 
            out float thermalDifference)
        {
            thermalDifference = 0;

            // Totals must agree before pairing. For example, a recipe needing 2 of one product and
            // 1 of another needs exactly 3 dish products.
            if (recipeProducts.ToStructEnumerator().Sum(x => x.RequiredCount) != dishProductsSortedByProductId.Count)
                return false;

            // Ordering recipe records by product id lets one forward pass consume the sorted dish
            // products record by record.
            using (IEnumerator<SushiRecipeProductRecord> orderedRecipeProducts = recipeProducts.OrderBy(x => x.ProductData.ProductId).GetEnumerator())
            {
                SushiRecipeProductRecord currentRecipeProduct = null;

                int currentRecipeProductCounter = 0;
                for (int i = 0; i < dishProductsSortedByProductId.Count; i++)
                {
                    // When the current record's count is used up, the next record is taken;
                    // running out of records while dish products remain means a mismatch.
                    if (currentRecipeProductCounter == 0)
                    {
                        if (!orderedRecipeProducts.MoveNext())
                            return false;

                        currentRecipeProduct = orderedRecipeProducts.Current;
                        currentRecipeProductCounter = currentRecipeProduct.RequiredCount;
                    }

                    // Each dish product is matched against the product of the record it falls
                    // under. One failed pair rejects the whole collection and leaves
                    // thermalDifference holding only the sum accumulated so far.
                    PairMatchResult pairResult = DishEvaluationMethods.MatchPair(currentRecipeProduct.ProductData, dishProductsSortedByProductId[i]);
                    if (!pairResult.elementsMatched)
                        return false;

                    thermalDifference += pairResult.thermalsDifference;
                    currentRecipeProductCounter--;
                }
            }

            return true;
        }
    }
}
