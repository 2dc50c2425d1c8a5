/*
 * Computes experience points for a served dish by scoring each dish element by kind (maki, nigiri
 * or sashimi) against the experience reward configuration and summing the scores. Maki and nigiri
 * collect additive bonuses and lose a fixed penalty per distinct configured mistake found across
 * the element's and its products' failed requirements. Sashimi earns either all of its reward or
 * nothing, and any other element kind scores zero.
 */
using System.Linq;
using Sushi.Configuration;
using Sushi.DishEvaluation;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public static class SushiDishExpMethods
    {
        public static float CalculateExpReward(DishEvaluationData dishEvaluationData)
        {
            var totalReward = 0f;
            
            foreach (var elementEvaluationData in dishEvaluationData.ElementEvaluationDataCollection)
            {
                // Each element is floored at zero before it is added, so a badly made piece cannot
                // cancel points earned by others. For example, element scores 8 and -3 give 8, not
                // 5.
                totalReward += Mathf.Max(CalculateDishElementReward(elementEvaluationData), 0);
            }

            return totalReward;
        }

        /// <summary>
        /// Dispatches on the element's runtime type. An element matching none of the three kinds
        /// scores zero.
        /// </summary>
        private static float CalculateDishElementReward(DishElementEvaluationData elementEvaluationData)
        {
            if (elementEvaluationData.DishElement is DishMaki dishMaki)
            {
                return CalculateReward(elementEvaluationData, dishMaki);
            }
            
            if (elementEvaluationData.DishElement is DishNigiri dishNigiri)
            {
                return CalculateReward(elementEvaluationData, dishNigiri);
            }
            
            if (elementEvaluationData.DishElement is DishSashimi dishSashimi)
            {
                return CalculateReward(elementEvaluationData, dishSashimi);
            }

            return 0;
        }

        private static float CalculateReward(DishElementEvaluationData elementEvaluationData,
          DishMaki dishMaki)
        {
            var totalReward = 0f;
            var expConfigMaki = Game.Configurations.Sushi.DishRewards.ConfigData.ExpRewards;

            var makiSize = SushiHelpers.DetermineMakiSize(dishMaki.MakiProductId);
            // The size reward is added only when the configuration has an entry for this maki
            // size. Otherwise the maki starts from zero.
            if (expConfigMaki.TryGetRewardByMakiSize(makiSize, out var rewardBySize))
            {
                totalReward += rewardBySize;
            }
            
            if (IsAnyProductWithTempura(elementEvaluationData))
            {
                totalReward += expConfigMaki.MakiWithTempuraProductReward;
            }
            if (IsFromRecipeWithThermalProcessedProducts(elementEvaluationData))
            {
                totalReward += expConfigMaki.MakiThermalProcessedProductReward;
            }
            
            var allAccumulatedMistakes = GetAllFailedMistakes(elementEvaluationData);
            var mistakesThatMatters = expConfigMaki.MakiCheckingMistakesInArt;
            
            // Mistakes are bit flags. ANDing them with the configured mask keeps only the mistakes
            // that count, and each remaining set bit costs one penalty. For example, size reward
            // 10, tempura bonus 5 and penalty 3 with mistakes 1011 against mask 0011 leave two
            // bits, giving 10 + 5 - 6 = 9 before the zero floor.
            var numberOfMistakes = Utils.NumberOfSetBits((int)allAccumulatedMistakes & (int)mistakesThatMatters);
            totalReward -= numberOfMistakes * expConfigMaki.MakiMistakeInArtRewardPenalty;

            return totalReward;
        }

        private static float CalculateReward(DishElementEvaluationData elementEvaluationData,
            DishNigiri dishNigiri)
        {
            float totalReward = 0f;

            var expConfigNigiri = Game.Configurations.Sushi.DishRewards.ConfigData.ExpRewards;
            // The base reward needs both the shape and the placement to be correct. The wasabi
            // bonus does not depend on either.
            if (dishNigiri.ShapedCorrectly && dishNigiri.ProductPlacedCorrectly)
            {
                totalReward += expConfigNigiri.NigiriBaseReward;
            }
            if (dishNigiri.HasWasabi)
            {
                totalReward += expConfigNigiri.NigiriWasabiReward;
            }
            
            var allAccumulatedMistakes = GetAllFailedMistakes(elementEvaluationData);

            var mistakesThatMatters = expConfigNigiri.NigiriCheckingMistakesInArt;

            var numberOfMistakes = Utils.NumberOfSetBits((int)allAccumulatedMistakes & (int)mistakesThatMatters);
            totalReward -= numberOfMistakes * expConfigNigiri.NigiriMistakeInArtRewardPenalty;

            return totalReward;
        }

        private static float CalculateReward(DishElementEvaluationData elementEvaluationData,
          DishSashimi dishSashimi)
        {
            SushiDishExpRewards expConfig = Game.Configurations.Sushi.DishRewards.ConfigData.ExpRewards;
            // Uncut sashimi still gets the full base reward. Only a cut that is not valid drops
            // the reward to zero.
            return dishSashimi.SashimiProductData.IsCut && !dishSashimi.SashimiProductData.IsValidCut
                ? 0f
                : expConfig.SashimiBaseReward;
        }
        
        /// <summary>
        /// ORs the failed flags of the element itself and of every product, so a mistake repeated
        /// in several products is counted once.
        /// </summary>
        private static RequirementType GetAllFailedMistakes(DishElementEvaluationData elementEvaluationData)
        {
            RequirementType allAccumulatedMistakes = elementEvaluationData.ElementRequirements.FailedRequirements;
            foreach (var kvp in elementEvaluationData.ProductRequirements)
            {
                allAccumulatedMistakes |= kvp.Value.FailedRequirements;
            }
            return allAccumulatedMistakes;
        }
        
        /// <summary>
        /// Returns true if the element itself or any single product has passed the full tempura
        /// check.
        /// </summary>
        private static bool IsAnyProductWithTempura(DishElementEvaluationData dishElementEvaluationData)
        {
            if (HasProperTempura(dishElementEvaluationData.ElementRequirements))
                return true;
            
            foreach (var requirementsData in dishElementEvaluationData.ProductRequirements.Values)
            {
                if (HasProperTempura(requirementsData))
                {
                    return true;
                }
            }
            return false;
        }
        
        private static bool HasProperTempura(RequirementsData requirementsData)
        {
            RequirementType tempuraChecking = RequirementType.FlourBeforeTempura
                                              | RequirementType.TempuraTemperature | RequirementType.TempuraConsistency
                                              | RequirementType.ExcessOilDrained;
            // All four tempura flags must have been checked and none of them may have failed.
            // Checking only three of them, even with no failures, does not count.
            return (requirementsData.CheckedRequirements & tempuraChecking) == tempuraChecking
                && (requirementsData.FailedRequirements & tempuraChecking) == 0;
        }
        
        private static bool IsFromRecipeWithThermalProcessedProducts(DishElementEvaluationData dishElementEvaluationData)
        {
            // Without a matched recipe there is no thermal bonus.
            if (!dishElementEvaluationData.HasMatchedRecipe)
                return false;
            
            SushiRecipe matchedRecipe = Game.Configurations.Sushi.Recipes.GetSushiRecipe(dishElementEvaluationData.MatchedRecipeId);

            foreach (var requiredProduct in matchedRecipe.RequiredProducts)
            {
                // A recipe qualifies as soon as any required product has thermal data asking for a
                // value above zero.
                bool hasProcessing = requiredProduct.ProductData.SpecificThermalDataCollection
                                                    .Any(x => x.RequiredValue > 0);
                if (hasProcessing)
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}
