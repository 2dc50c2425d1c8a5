/*
 * Scores plated sushi: the plate's servable parts become dish elements, which are paired with the
 * recipes of a sushi set or, when no set pairs completely, matched one by one to the best unlocked
 * recipe. Each element is scored against its recipe, and the scores are combined into a weighted
 * mean using per-recipe-type weights from the evaluation config. One greedy pairing routine serves
 * both the yes-or-no set checks and the scoring pass. Small helpers classify rice products and
 * look up a recipe name id for a single sushi piece.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Pool;
using LanleTix.WILinq;

namespace Sushi.DishEvaluation
{
    public static class DishEvaluationMethods
    {
        /// <summary>
        /// True when any element on the plate asks to be rejected; an empty plate yields false.
        /// </summary>
        public static bool ShouldRejectEvaluation(Container plate)
        {
            return GetDishData(plate).DishElements.Any(x => x.ShouldRejectEvaluation());
        }
        
        /// <summary>
        /// Throws unless every set recipe and every plate element were paired, so DishPlateMatchSet
        /// can be checked first to avoid the exception.
        /// </summary>
        public static DishEvaluationData Evaluate(Container plate, SushiSet sushiSet)
        {
            var dishData = GetDishData(plate);
            var pairingData = GetDishSetPairingData(dishData, sushiSet);
            if (!pairingData.IsEverythingPaired)
            {
                throw new InvalidOperationException("Can't evaluate dish using set because not everything is paired.");
            }

            var totalScore = 0f;
            var totalWeight = 0f;
            var weightsConfig = Game.Configurations.Sushi.DishEvaluation.ConfigData;

            var dishElementDatas = new List<DishElementEvaluationData>();
            foreach (var recipeToDishElementPair in pairingData.RecipeToDishElementPairs)
            {
                foreach (var dishElement in recipeToDishElementPair.Value)
                {
                    // Each element is scored against the recipe it was paired with, not against
                    // the best recipe overall.
                    var dishElementEvaluationData = dishElement.CalculateScore(recipeToDishElementPair.Key);
                    dishElementDatas.Add(dishElementEvaluationData);
                    var recipeTypeWeight = weightsConfig.GetRecipeTypeWeight(dishElement.RecipeType);
                    // Example: elements scoring 80 and 60 with recipe-type weights 2 and 1 give
                    // (160 + 60) / 3 ≈ 73.3.
                    totalScore += dishElementEvaluationData.FinalScore * recipeTypeWeight;
                    totalWeight += recipeTypeWeight;
                }
            }
            
            // The set's recipe id is reported, and a negative mean is raised to 0.
            return new DishEvaluationData(Mathf.Max(totalScore / totalWeight, 0f), sushiSet.RecipeId, dishElementDatas);
        }

        /// <summary>
        /// The first config set that pairs completely wins; otherwise each element is scored on its
        /// own.
        /// </summary>
        public static DishEvaluationData Evaluate(Container plate)
        {
            var dishData = GetDishData(plate);
            if (TryFindMatchingSet(dishData, out var matchingSet))
            {
                return Evaluate(plate, matchingSet);
            }

            var weightsConfig = Game.Configurations.Sushi.DishEvaluation.ConfigData;
            var totalScore = 0f;
            var totalWeight = 0f;
            var processedDishElements = new List<DishElementEvaluationData>();
            // The pooled list goes back to the pool when the using block ends, so it must not be
            // kept beyond this scope.
            using (CollectionPool<List<SushiRecipe>, SushiRecipe>.Get(out var allRecipes))
            {
                // Only unlocked recipes are candidates here, unlike TryGetRecipeLocId, which
                // searches the full recipe config.
                allRecipes.AddRange(Game.CurrentSushiGameService.Recipes.UnlockedRecipes.Select(x => Game.Configurations.Sushi.Recipes.GetSushiRecipe(x)));
                foreach (var dishElement in dishData.DishElements.ToStructEnumerator())
                {
                    var matchingRecipe = GetMatchingSushiRecipe(dishElement, allRecipes);
                    DishElementEvaluationData dishElementEvaluationData;
                    // An element that matches no unlocked recipe still counts toward the mean
                    // through the recipe-less scoring overload.
                    if (matchingRecipe != null)
                    {
                        dishElementEvaluationData = dishElement.CalculateScore(matchingRecipe);
                    }
                    else
                    {
                        dishElementEvaluationData = dishElement.CalculateScore();
                    }
                
                    processedDishElements.Add(dishElementEvaluationData);
                    var recipeTypeWeight = weightsConfig.GetRecipeTypeWeight(dishElement.RecipeType);
                    totalScore += dishElementEvaluationData.FinalScore * recipeTypeWeight;
                    totalWeight += recipeTypeWeight;
                }
            }
            
            // -1 is passed as the recipe id because no set matched.
            return new DishEvaluationData(Mathf.Max(totalScore / totalWeight, 0f), -1, processedDishElements);
        }

        /// <summary>
        /// Returns the full configured recipe list, whatever the unlock state.
        /// </summary>
        private static IReadOnlyList<SushiRecipe> GetAllRecipes()
        {
            return Game.CurrentSushiGameService.Recipes.Config.SushiRecipes;
        }

        /// <summary>
        /// Sets are tried in config order; sushiSet is null when none pairs completely.
        /// </summary>
        public static bool TryFindMatchingSet(DishData dishData, out SushiSet sushiSet)
        {
            foreach (var set in Game.Configurations.Sushi.Recipes.Sets)
            {
                if (DishMatchSet(dishData, set))
                {
                    sushiSet = set;
                    return true;
                }
            }

            sushiSet = null;
            return false;
        }

        public static bool DishPlateMatchSet(Container plate, SushiSet sushiSet)
        {
            var dishData = GetDishData(plate);
            return GetDishSetPairingData(dishData, sushiSet).IsEverythingPaired;
        }
        
        public static bool DishMatchSet(DishData dishData, SushiSet sushiSet)
        {
            return GetDishSetPairingData(dishData, sushiSet).IsEverythingPaired;
        }

        /// <summary>
        /// Each call rebuilds the element list from the plate's current parts.
        /// </summary>
        public static DishData GetDishData(Container plate)
        {
            var dishElements = GetPlateDishElements(plate);
            return new DishData(plate, dishElements);
        }

        private static List<DishElement> GetPlateDishElements(Container plate)
        {
            var dishElements = new List<DishElement>();
            // Sushi pieces always qualify; other parts qualify only when their product id is
            // listed as an additional servable.
            foreach (var productPart in plate.Parts.Where(x => x is SushiProductPart || IsAdditionalServable(x.stats.productID)))
            {
                dishElements.Add(GetSushiDishElement(productPart));
            }

            return dishElements;
        }

        private static bool IsAdditionalServable(int partId)
        {
             return Game.Configurations.Sushi.DishEvaluation.AdditionalServableProducts.Contains(partId);
        }

        private static DishElement GetSushiDishElement(ProductPart productPart)
        {
            var mainProductData = SushiProductDataUtils.GetProductData(productPart);
            var attachedProduce = GetAttachedProductPartStats(productPart);
            // Attached products are sorted by product id, so the element's contents come in a
            // fixed order whatever order they were attached in.
            attachedProduce.Sort((x, y) => x.ProductId.CompareTo(y.ProductId));
            switch (productPart)
            {
                case Maki maki:
                    return new DishMaki(mainProductData, attachedProduce, maki.RiceProducts.ToList(), maki.RiceSpreadRatio);
                case Nigiri nigiri:
                    return new DishNigiri(mainProductData, attachedProduce, new SushiProductData(nigiri.RiceProductPartStats), nigiri.HasProperShape, true, nigiri.HasWasabi);
                default:
                {
                    // Parts that are neither maki nor nigiri become sashimi if sashimi-cut or
                    // tempura-capable, and otherwise become an addon that carries no product data.
                    if (Game.Configurations.Sushi.SushiCutProducts.IsSashimiCut(productPart.stats.productID) || Game.Configurations.Sushi.Tempura.IsProductTempurable(productPart.stats.productID))
                    {
                        return new DishSashimi(mainProductData);
                    }
                    return new DishAddon();
                }
            }
        }

        /// <summary>
        /// Only sushi parts carry attached products; other parts get a fresh empty list, so the
        /// caller's in-place sort always has a list to work on.
        /// </summary>
        private static List<SushiProductData> GetAttachedProductPartStats(ProductPart productPart)
        {
            if (productPart is SushiProductPart sushiProductPart)
            {
                return sushiProductPart.AttachedProducts.ToList();
            }

            return new List<SushiProductData>();
        }
        
        /// <summary>
        /// Greedy pairing: each set recipe copy, walked from the end, takes the first remaining
        /// plate element that matches it, and both are removed. A recipe with several copies
        /// collects several elements in one list. Leftover recipes and elements are passed on so
        /// the result can tell whether everything paired. Because pairing is first-fit, which
        /// element a recipe takes depends on plate order.
        /// </summary>
        private static DishSetPairingData GetDishSetPairingData(DishData dishData, SushiSet sushiSet)
        {
            var setRecipes = GetSetRecipesList(sushiSet);
            var plateElements = new List<DishElement>(dishData.DishElements);
            var pairedRecipesAndDishElements = new Dictionary<SushiRecipe, List<DishElement>>();
            // Iterating backwards lets RemoveAt(i) drop the current recipe without shifting
            // recipes not yet visited.
            for (int i = setRecipes.Count - 1; i >= 0; i--)
            {
                var recipe = setRecipes[i];
                for (var j = 0; j < plateElements.Count; j++)
                {
                    if (plateElements[j].MatchRecipe(recipe).elementsMatch)
                    {
                        if (!pairedRecipesAndDishElements.ContainsKey(recipe))
                        {
                            pairedRecipesAndDishElements.Add(recipe, new List<DishElement>());
                        }

                        pairedRecipesAndDishElements[recipe].Add(plateElements[j]);
                        plateElements.RemoveAt(j);
                        setRecipes.RemoveAt(i);
                        // Break stops this recipe copy from claiming a second element.
                        break;
                    }
                }
            }

            return new DishSetPairingData(dishData, sushiSet, pairedRecipesAndDishElements, setRecipes, plateElements);
        }

        /// <summary>
        /// Expands the set into one entry per required piece; for example, recipe A with count 2
        /// and B with count 1 give [A, A, B]. Ids with no configured recipe are skipped.
        /// </summary>
        private static List<SushiRecipe> GetSetRecipesList(SushiSet sushiSet)
        {
            var sushiSetRecipes = new List<SushiRecipe>();
            foreach (var sushiSetElement in sushiSet.SushiSetElements)
            {
                if (Game.Configurations.Sushi.Recipes.TryGetSushiRecipe(sushiSetElement.RecipeId, out var sushiRecipe))
                {
                    sushiSetRecipes.AddRange(Enumerable.Repeat(sushiRecipe, sushiSetElement.ProductCount));
                }
            }

            return sushiSetRecipes;
        }

        /// <summary>
        /// Returns the first perfect match at once; otherwise returns the element-matching recipe
        /// with the smallest total thermal difference, with earlier recipes winning ties; returns
        /// null if none match.
        /// </summary>
        public static SushiRecipe GetMatchingSushiRecipe(DishElement dishElement, IReadOnlyList<SushiRecipe> availableRecipes)
        {
            SushiRecipe bestMatchingRecipe = null;
            RecipeMatchResult? bestMatchingRecipeResult = null;
            
            foreach (var recipe in availableRecipes.ToStructEnumerator())
            {
                var recipeMatchResult = dishElement.MatchRecipe(recipe);
                if (recipeMatchResult.IsPerfectMatch)
                {
                    return recipe;
                }

                if (recipeMatchResult.elementsMatch)
                {
                    if (!bestMatchingRecipeResult.HasValue || bestMatchingRecipeResult.Value.totalThermalDifference > recipeMatchResult.totalThermalDifference)
                    {
                        bestMatchingRecipeResult = recipeMatchResult;
                        bestMatchingRecipe = recipe;
                    }
                }
            }
            
            return bestMatchingRecipe;
        }
        
        public static PairMatchResult MatchPair(SushiRecipeProductData recipeProductData, SushiProductData sushiProductData)
        {
            // A pair matches only when the product ids agree and tempura presence equals what the
            // recipe requires.
            var idsMatch = recipeProductData.ProductId == sushiProductData.ProductId && recipeProductData.TempuraRequired == sushiProductData.TempuraData.hasTempura;
            var thermalDifference = 0f;
            // Thermal difference is computed only for matching pairs; mismatches report 0.
            if (idsMatch)
            {
                thermalDifference = DishEvaluationCalculations.CalculateThermalDifference(recipeProductData, sushiProductData.ProductPartStats);
            }
            return new PairMatchResult(idsMatch, thermalDifference);
        }
        
        public static bool IsCookedRice(int productId)
        {
            return Game.Configurations.Sushi.Rice.IsCookedRice(productId);
        }

        public static bool IsSeasonedRice(ProductPartStats productPartStats)
        {
            return IsSeasonedRice(productPartStats.productID);
        }
        
        /// <summary>
        /// The seasoned rinsed rice id counts as seasoned here and as rinsed in IsRinsedRice.
        /// </summary>
        public static bool IsSeasonedRice(int productId)
        {
            var riceConfiguration = Game.Configurations.Sushi.Rice;
            return productId == riceConfiguration.SeasonedCookedRiceId || productId == riceConfiguration.SeasonedCookedRinsedRiceId;
        }

        public static bool IsRinsedRice(ProductPartStats productPartStats)
        {
            return IsRinsedRice(productPartStats.productID);
        }

        public static bool IsRinsedRice(int productId)
        {
            var riceConfiguration = Game.Configurations.Sushi.Rice;
            return productId == riceConfiguration.CookedRinsedRiceId || productId == riceConfiguration.SeasonedCookedRinsedRiceId;
        }

        /// <summary>
        /// Builds a dish element from the single piece and searches every configured recipe; on
        /// failure the id is an empty string.
        /// </summary>
        public static bool TryGetRecipeLocId(SushiProductPart sushiProductPart, out string matchingRecipeLocId)
        {
            var sushiRecipe = GetMatchingSushiRecipe(GetSushiDishElement(sushiProductPart), GetAllRecipes());
            if (sushiRecipe != null)
            {
                matchingRecipeLocId = sushiRecipe.RecipeNameLocId;
                return true;
            }
            
            matchingRecipeLocId = string.Empty;
            return false;
        }
    }
}
