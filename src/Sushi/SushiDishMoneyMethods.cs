/*
 * Computes money rewards in two ways. CalculateMoneyReward prices what a served dish actually
 * contains, while the public CalculateReward overloads price a set or a recipe as if it were made
 * perfectly. Both routes use the same per-kind helpers against the money reward configuration, so
 * maki, nigiri, sashimi and addon pricing match between them. Maki and nigiri lose a penalty per
 * distinct configured mistake, and in the dish route each element's value is floored at zero
 * before summing.
 */
using Sushi.Configuration;
using Sushi.DishEvaluation;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public static class SushiDishMoneyMethods
    {
        /// <summary>
        /// Sums each element's recipe price times its product count and skips elements whose recipe
        /// id is not found. For example, elements priced 4 and 6 with counts 3 and 1 give 18.
        /// </summary>
        public static float CalculateReward(SushiSet set)
        {
            float reward = 0;
            for (var i = 0; i < set.SushiSetElements.Count; i++)
            {
                var element = set.SushiSetElements[i];
                if (Game.Configurations.Sushi.Recipes.TryGetSushiRecipe(element.RecipeId, out var recipe))
                {
                    reward += CalculateReward(recipe) * element.ProductCount;
                }
            }
            return reward;
        }

        /// <summary>
        /// Assumes perfect preparation: no mistakes, a properly prepared nigiri with wasabi only if
        /// the recipe requires it, and a properly cut sashimi. Recipe kinds outside the switch
        /// price at zero.
        /// </summary>
        public static float CalculateReward(SushiRecipe recipe)
        {
            switch (recipe.RecipeType)
            {
                case SushiRecipe.Type.Maki:
                    return CalculateMakiReward(recipe.BaseProductId, recipe.HasTempura(), recipe.HasThermalProcessing(), 0);
                case SushiRecipe.Type.Nigiri:
                    return CalculateNigiriReward(true, recipe.RequiresWasabi, 0);
                case SushiRecipe.Type.Sashimi:
                    return CalculateSashimiReward(true);
                case SushiRecipe.Type.Addon:
                    return CalculateAddonReward(recipe.GetAddonType());
            }
            return 0f;
        }
        
        public static float CalculateMoneyReward(DishEvaluationData dishEvaluationData)
        {
            var totalReward = 0f;
            
            foreach (var elementEvaluationData in dishEvaluationData.ElementEvaluationDataCollection)
            {
                // Floors each element at zero, as the experience reward does.
                totalReward += Mathf.Max(CalculateDishElementReward(elementEvaluationData), 0);
            }

            return totalReward;
        }

        /// <summary>
        /// Unlike the experience path, this also prices addons. Any other unmatched kind gives
        /// zero.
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
            
            if (elementEvaluationData.DishElement is DishAddon dishAddon)
            {
                return CalculateReward(elementEvaluationData, dishAddon);
            }

            return 0;
        }

        private static float CalculateReward(DishElementEvaluationData elementEvaluationData, DishMaki dishMaki)
        {
            // Gathers the mistake, tempura and thermal inputs from the evaluation, then passes
            // them to the maki helper shared with recipe pricing.
            RequirementType allAccumulatedMistakes = GetAllFailedMistakes(elementEvaluationData);
            bool hasTempura = IsAnyProductWithTempura(elementEvaluationData);
            bool hasThermalProcessing = IsFromRecipeWithThermalProcessedProducts(elementEvaluationData);
            
            return CalculateMakiReward(dishMaki.MakiProductId, hasTempura, hasThermalProcessing, allAccumulatedMistakes);
        }

        /// <summary>
        /// Recipe pricing passes zero mistakes, so no penalty applies on that route.
        /// </summary>
        private static float CalculateMakiReward(int makiBaseProductId, bool hasTempura, bool hasThermalProcessing, RequirementType mistakes)
        {
            var totalReward = 0f;
            var moneyConfig = Game.Configurations.Sushi.DishRewards.ConfigData.MoneyRewards;
            
            var makiSize = SushiHelpers.DetermineMakiSize(makiBaseProductId);
            // Without a size entry there is no base amount, only bonuses minus penalties.
            if (moneyConfig.TryGetRewardByMakiSize(makiSize, out var rewardBySize))
            {
                totalReward += rewardBySize;
            }

            if (hasTempura)
            {
                totalReward += moneyConfig.MakiWithTempuraProductReward;
            }
            if (hasThermalProcessing)
            {
                totalReward += moneyConfig.MakiThermalProcessedProductReward;
            }
            
            var mistakesThatMatters = moneyConfig.MakiCheckingMistakesInArt;
            // Each configured mistake bit that is present costs one penalty. For example, size
            // reward 12, thermal bonus 2 and penalty 4 with two matching bits give 12 + 2 - 8 = 6.
            var numberOfMistakes = Utils.NumberOfSetBits((int)mistakes & (int)mistakesThatMatters);
            totalReward -= numberOfMistakes * moneyConfig.MakiMistakeInArtRewardPenalty;

            return totalReward;
        }

        private static float CalculateReward(DishElementEvaluationData elementEvaluationData, DishNigiri dishNigiri)
        {
            bool isProperlyPrepared = dishNigiri.ShapedCorrectly && dishNigiri.ProductPlacedCorrectly;
            var mistakes = GetAllFailedMistakes(elementEvaluationData);

            // The wasabi bonus is paid even when the nigiri is badly shaped or placed. Only the
            // base reward depends on preparation.
            return CalculateNigiriReward(isProperlyPrepared, dishNigiri.HasWasabi, mistakes);
        }
        
        /// <summary>
        /// Penalties can push the result below zero. Only the dish route applies the zero floor.
        /// </summary>
        private static float CalculateNigiriReward(bool isProperlyPrepared, bool hasWasabi, RequirementType mistakes)
        {
            var totalReward = 0f;
            var moneyConfig = Game.Configurations.Sushi.DishRewards.ConfigData.MoneyRewards;
            
            if (isProperlyPrepared)
            {
                totalReward += moneyConfig.NigiriBaseReward;
            }
            if (hasWasabi)
            {
                totalReward += moneyConfig.NigiriWasabiReward;
            }
            
            var mistakesThatMatters = moneyConfig.NigiriCheckingMistakesInArt;
            var numberOfMistakes = Utils.NumberOfSetBits((int)mistakes & (int)mistakesThatMatters);
            totalReward -= numberOfMistakes * moneyConfig.NigiriMistakeInArtRewardPenalty;

            return totalReward;
        }

        private static float CalculateReward(DishElementEvaluationData elementEvaluationData, DishSashimi dishSashimi)
        {
            // Uncut sashimi counts as properly cut.
            bool sashimiProperlyCut = !dishSashimi.SashimiProductData.IsCut || dishSashimi.SashimiProductData.IsValidCut;
            return CalculateSashimiReward(sashimiProperlyCut);
        }
        
        private static float CalculateSashimiReward(bool isProperlyCut)
        {
            // An improper cut returns zero without reading the configuration.
            if (!isProperlyCut) return 0f;
            SushiDishMoneyRewards moneyConfig = Game.Configurations.Sushi.DishRewards.ConfigData.MoneyRewards;
            return moneyConfig.SashimiBaseReward;
        }
        
        private static float CalculateReward(DishElementEvaluationData elementEvaluationData, DishAddon dishAddon)
        {
            return CalculateAddonReward(dishAddon.AddonType);
        }

        private static float CalculateAddonReward(SushiAddonType addonType)
        {
            // Addon types with no configured reward earn zero.
            return Game.Configurations.Sushi.DishRewards.ConfigData.MoneyRewards.TryGetRewardByAddonType(addonType,
                out var moneyReward) ? moneyReward : 0;
        }
        
        private static RequirementType GetAllFailedMistakes(DishElementEvaluationData elementEvaluationData)
        {
            // Flags are ORed, so the same mistake across several products is counted once.
            RequirementType allAccumulatedMistakes = elementEvaluationData.ElementRequirements.FailedRequirements;
            foreach (var kvp in elementEvaluationData.ProductRequirements)
            {
                allAccumulatedMistakes |= kvp.Value.FailedRequirements;
            }
            return allAccumulatedMistakes;
        }
        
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
            // Tempura counts only when all four flags were checked and none of them failed.
            return (requirementsData.CheckedRequirements & tempuraChecking) == tempuraChecking
                && (requirementsData.FailedRequirements & tempuraChecking) == 0;
        }
        
        private static bool IsFromRecipeWithThermalProcessedProducts(DishElementEvaluationData dishElementEvaluationData)
        {
            if (!dishElementEvaluationData.HasMatchedRecipe)
                return false;
            
            SushiRecipe matchedRecipe = Game.Configurations.Sushi.Recipes.GetSushiRecipe(dishElementEvaluationData.MatchedRecipeId);

            // The thermal status comes from the recipe's own HasThermalProcessing rather than from
            // inspecting its products here.
            return matchedRecipe.HasThermalProcessing();
        }
    }
}
