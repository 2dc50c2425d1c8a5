using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using WI;

namespace Recipes.Scoring
{
    /// <summary>
    /// Scores a served dish against its recipe: the quality of each component, a penalty for
    /// products nobody asked for, the time it took, and from those the stars, money, fame and
    /// cooking points of the order.
    /// </summary>
    public static class RecipeScoreCalculator
    {
        /// <summary>
        /// A failed order, or one served with no container, scores 0 and earns nothing but its
        /// (negative) fame. refund tells whether the player may refund a bad dish (the Refund perk).
        /// </summary>
        public static RecipeScoreData CalculateRecipeScore(Recipe recipe, Container container, bool failed, bool refund)
        {
            var scoreData = new RecipeScoreData(recipe);
            RecipeModifiers modifiers = recipe.recipeModifiers ?? new RecipeModifiers();
            FameInfo fameInfo = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);

            scoreData.dayNum = PlayerStats.Me.DayNum;
            scoreData.time = recipe.currentTime;
            scoreData.serveTime = RecipesManager.Me != null ? RecipesManager.Me.ServeTime : 0f;
            scoreData.scoredByCritic = modifiers.RecipeType == OrderType.Critic;
            scoreData.containerCost = container != null ? Mathf.RoundToInt(container.Cost) : 0;
            scoreData.dishComponentsScores = new List<ComponentDetailedScore>();
            scoreData.mistakes = new RecipeMistakesData { unwantedProductsIDs = new int[0] };

            failed = failed || container == null;
            scoreData.failed = failed;

            if (!failed)
            {
                RecipeMistakesData mistakes;
                List<ComponentDetailedScore> componentScores;
                scoreData.QualityScore = QualityScore(recipe, container, out mistakes, out componentScores, false, null, modifiers);
                scoreData.mistakes = mistakes;
                scoreData.dishComponentsScores = componentScores;
                scoreData.QuantityPenalty = GetUnwantedProductsPenalty(recipe, container, null);
                scoreData.unhealthlyObject = mistakes.unwantedProductsIDs.Contains(CS.GUI.GUIMistakesV2.UnhealthyProductID);
                scoreData.realizationScore = GetRealizationScore(recipe, fameInfo);

                float quality = Mathf.Clamp01(scoreData.QualityScore - scoreData.QuantityPenalty);
                float weights = Constants.Me.QualityWeight + Constants.Me.RealizationTimeWeight;
                float finalScore = weights > 0f
                    ? (quality * Constants.Me.QualityWeight + scoreData.realizationScore * Constants.Me.RealizationTimeWeight) / weights
                    : quality;
                // An order asking for a minimum quality gets nothing for a dish below it.
                if (scoreData.QualityScore < modifiers.minQualityModifier)
                {
                    finalScore = 0f;
                }
                scoreData.finalScore = Mathf.Clamp01(finalScore * modifiers.scoreModifier);
                scoreData.stars = Constants.Me.GetStars(scoreData.finalScore);

                scoreData.dishIncome = PlayerStats.Me.GetRecipeProfit(recipe, modifiers);
                scoreData.tip = PlayerStats.Me.GetRecipeTip(scoreData.dishIncome, scoreData.stars, modifiers, fameInfo) * modifiers.tipModifier;
                scoreData.profit = scoreData.dishIncome + scoreData.tip;
                scoreData.expDelta = PlayerStats.Me.GetExpDelta(recipe, scoreData.stars);
            }

            int fame = PlayerStats.Me.GetFameDelta(recipe, scoreData.stars);
            scoreData.fameDelta = Mathf.RoundToInt(fame * (fame >= 0 ? modifiers.fameModifierSuccess : modifiers.fameModifierFail));

            scoreData.refundConditionsFulfilled = !failed && scoreData.stars <= Constants.Me.DishRefundLevel;
            scoreData.refundNeeded = refund && scoreData.refundConditionsFulfilled;
            return scoreData;
        }

        /// <summary>
        /// The weighted mean of the components' final scores (0-1). Products in the container that
        /// no component and no taste asks for are listed as unwanted; with countExact their share
        /// of the dish is also taken off the score. ignoredProducts are never unwanted.
        /// </summary>
        public static float QualityScore(Recipe recipe, Container container, out RecipeMistakesData mistakes, out List<ComponentDetailedScore> componentScores, bool countExact, List<int> ignoredProducts, RecipeModifiers modifiers)
        {
            componentScores = new List<ComponentDetailedScore>();
            bool modifyScores = modifiers != null && modifiers.modifyComponentsScore;

            float sum = 0f;
            float weights = 0f;
            foreach (RecipeComponentData componentData in recipe.componentsData)
            {
                if (componentData.componentData == null)
                {
                    continue;
                }

                ComponentDetailedScore detail = ComponentScoreCalculator.GetComponentQualityScore(componentData.componentData, container, modifyScores, ignoredProducts);
                detail.ComponentWeight = componentData.componentQualityWeight;
                detail.ComponentBasicData.componentWeight = componentData.componentQualityWeight;
                componentScores.Add(detail);

                sum += detail.ComponentBasicData.finalScore * componentData.componentQualityWeight;
                weights += componentData.componentQualityWeight;
            }

            float score = weights > 0f ? sum / weights : 0f;

            mistakes = new RecipeMistakesData
            {
                worstTasteComponent = GetWorst(componentScores, c => c.ComponentBasicData.tasteScoreWeight, c => c.ComponentBasicData.finalTasteScore),
                worstTechnicalComponent = GetWorst(componentScores, c => c.ComponentBasicData.technicalScoreWeight, c => c.ComponentBasicData.finalTechnicalScore),
                worstTemperatureComponent = GetWorst(componentScores, c => c.ComponentBasicData.temperatureScoreWeight, c => c.ComponentBasicData.finalTemperatureScore),
                unwantedProductsIDs = GetUnwantedProducts(recipe, container, ignoredProducts).Select(p => p.Key).ToArray()
            };

            if (countExact)
            {
                score = Mathf.Clamp01(score - GetUnwantedProductsPenalty(recipe, container, ignoredProducts));
            }
            return score;
        }

        /// <summary>
        /// The penalty that Constants gives for the share of the dish's mass made of unwanted
        /// products.
        /// </summary>
        public static float GetUnwantedProductsPenalty(Recipe recipe, Container container, List<int> ignoredProducts)
        {
            float unwantedMass = GetUnwantedProducts(recipe, container, ignoredProducts).Sum(p => p.Value);
            if (unwantedMass <= 0f)
            {
                return 0f;
            }

            float totalMass = container.GetPartsRecursive().Where(p => p != null && p.stats != null).Sum(p => p.stats.Mass)
                + container.GetVirtualPartsRecursive().Where(p => p != null).Sum(p => p.Mass);
            return totalMass > 0f ? Constants.Me.GetPenalty(unwantedMass / totalMass, false) : 0f;
        }

        /// <summary>
        /// Unwanted product IDs with their mass. Anything in the container that is neither a product
        /// nor a container counts once as the unhealthy product.
        /// </summary>
        private static Dictionary<int, float> GetUnwantedProducts(Recipe recipe, Container container, List<int> ignoredProducts)
        {
            var wanted = new HashSet<int>();
            foreach (DishComponentData component in recipe.components.Where(c => c != null))
            {
                foreach (DishComponentQualityRequirements requirement in component.qualityRequirements)
                {
                    wanted.Add(requirement.productID);
                    wanted.UnionWith(requirement.alternativeProductsID);
                    wanted.UnionWith(requirement.possibleWantedTastes);
                    foreach (DishComponentTasteDescription taste in requirement.tasteRequirements)
                    {
                        wanted.Add(taste.productID);
                        wanted.UnionWith(taste.alternativesProductIDs);
                    }
                }
            }
            if (ignoredProducts != null)
            {
                wanted.UnionWith(ignoredProducts);
            }

            var unwanted = new Dictionary<int, float>();
            IEnumerable<ProductPartStats> allStats = container.GetPartsRecursive().Where(p => p != null).Select(p => p.stats).Concat(container.GetVirtualPartsRecursive());
            foreach (ProductPartStats stats in allStats)
            {
                // The fluid mixture is judged by the tastes it carries, not as a product of its own.
                if (stats == null || wanted.Contains(stats.productID) || stats.productID == Constants.Me.fluidInfos.MixtureID)
                {
                    continue;
                }
                unwanted.TryGetValue(stats.productID, out float mass);
                unwanted[stats.productID] = mass + stats.Mass;
            }

            if (container.MovablesRecursive.Any(m => !(m is ProductPart) && !(m is Container)))
            {
                unwanted[CS.GUI.GUIMistakesV2.UnhealthyProductID] = 0f;
            }
            return unwanted;
        }

        /// <summary>
        /// The component with the lowest score in a category that it is weighted in, or null.
        /// </summary>
        private static ComponentDetailedScore GetWorst(List<ComponentDetailedScore> components, System.Func<ComponentDetailedScore, float> weight, System.Func<ComponentDetailedScore, float> score)
        {
            return components.Where(c => weight(c) > 0f).OrderBy(score).FirstOrDefault();
        }

        /// <summary>
        /// 1 for a dish served in time. In overtime it falls, scaled by the fame level's
        /// realizationOverMultiplier, towards 0 at the end of the backup time.
        /// </summary>
        private static float GetRealizationScore(Recipe recipe, FameInfo fameInfo)
        {
            float remaining = recipe.RemainingTime;
            if (remaining >= 0f)
            {
                return 1f;
            }

            float backupTime = PlayerStats.Me.recipeBackupTime;
            float overFraction = backupTime > 0f ? -remaining / backupTime : 1f;
            float multiplier = fameInfo != null ? fameInfo.realizationOverMultiplier : 1f;
            return Mathf.Clamp01(1f - overFraction * multiplier);
        }
    }
}
