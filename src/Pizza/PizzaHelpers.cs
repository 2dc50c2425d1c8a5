/*
 * Turns a pizza's raw ingredient quantities into dough and sauce results, and answers a few order
 * and dough-comparison questions. For dough, ingredients are split into dough, liquid and other
 * groups by configured ID lists. Two ratios are each graded against eatable bounds and then
 * spoiled bounds, and the two grades are merged by enum order. The same quantities are matched
 * against configured dough recipes as a separate step. Sauce creation skips grading and only
 * matches sauce recipes. Each evaluation builds a readable log next to its result, which is left
 * empty when verbose is off.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pizza
{
    public static class PizzaHelpers
    {
        public static void TryAttachDecorationItemToPizza(this PizzaBase pizza,
            IPizzaDecorationProduct decorationItem, UnityEngine.Vector3 position, Action onProductAdded)
        {
            // The item is placed at the requested spot before the ingredients component takes it,
            // so the component starts from this position; onProductAdded is passed straight
            // through.
            decorationItem.ProductGameObject.transform.position = position;
            pizza.PizzaIngredientsComponent.AddDecorationProduct(decorationItem, onProductAdded);
        }

        /// <summary>
        /// Tries recipes in the order the sequence yields them and stops at the first one that
        /// accepts the ingredients, so an earlier recipe shadows any later one that would also
        /// match. The log gets a header and the recipe's own evaluation text for every recipe
        /// tried, the winner included. When nothing matches, recipeID stays -1 and false is
        /// returned.
        /// </summary>
        private static bool EvaluateIngredientsWithRecipes<T>(Dictionary<int, float> ingredients, IEnumerable<T> recipes, out int recipeID, out string evaluationLog)
            where T : PizzaRecipeBase
        {
            evaluationLog = "";
            recipeID = -1;
            
            foreach (var recipe in recipes)
            {
                evaluationLog += "Comparing with recipe: " + recipe.ID + "\n";
                if (recipe.EvaluateRecipeWithIngredients(ingredients, out string mixedRecipeEvaluationLog))
                {
                    recipeID = recipe.ID;
                    evaluationLog += mixedRecipeEvaluationLog + "\n\n";
                    return true;
                }
                evaluationLog += mixedRecipeEvaluationLog + "\n\n";
            }

            return false;
        }
        
        /// <summary>
        /// Fetches the configured recipes of one type and runs the first-match search above. The
        /// out parameter named for sauce also carries a dough recipe ID when DoughRecipe is passed.
        /// </summary>
        public static bool EvaluateIngredientsWithRecipes(Dictionary<int, float> ingredients ,PizzaRecipeType recipeType, out int sauceRecipeID, out string evaluationLog)
        {
            var recipes = Game.Configurations.Pizza.Recipes.GetRecipes(recipeType);

            return EvaluateIngredientsWithRecipes(ingredients, recipes, out sauceRecipeID, out evaluationLog);
        }

        /// <summary>
        /// Always returns new sauce stats, whether or not a recipe matched. sauceRecipeID is the
        /// matched ID or -1, and only the log label changes, from Homemade to the recipe's name.
        /// </summary>
        public static PizzaSauceStats CreateSauce(Dictionary<int, float> ingredientsWithQuantity, out string log, bool dangerous = false, bool verbose = true)
        {


            var sauceType = "Homemade";
            var type = PizzaRecipeType.SauceRecipe;
            bool sauceIsCreated = EvaluateIngredientsWithRecipes(ingredientsWithQuantity, type, out var sauceRecipeID, out var mixedRecipeEvaluationLog);
            if (sauceIsCreated)
            {
                sauceType = Game.Configurations.Pizza.Recipes.GetRecipe(sauceRecipeID, type).RecipeName;
            }

            if (verbose)
            {
                log = "Pizza sauce recipe evaluation | Type:" + sauceType + "\n\n";
                log += mixedRecipeEvaluationLog;
            }
            else
            {
                log = "";
            }
            
            return new PizzaSauceStats(ingredientsWithQuantity, sauceRecipeID, dangerous);
        }

        /// <summary>
        /// Returns false with null stats only for an empty map or quantities summing to zero, and
        /// reports Spoiled in that case; every other input yields stats and true. The grade comes
        /// from the ratio checks, while the recipe match can relabel the dough but never changes
        /// the grade.
        /// </summary>
        public static bool TryCreatePizzaDoughStats(Dictionary<int, float> ingredientsWithQuantity, out PizzaDoughStats createdPizzaDoughStats, out string log, out PizzaDoughState pizzaMixingResult, bool dangerous = false, bool verbose = true)
        {
            createdPizzaDoughStats = null;
            if (ingredientsWithQuantity.Count == 0 || ingredientsWithQuantity.Sum(i => i.Value) == 0)
            {
                log = "Empty or zero ingredients";
                pizzaMixingResult = PizzaDoughState.Spoiled;
                return false;
            }

            string ingredientsMixedLog;
            pizzaMixingResult = TryMixIngredientsForPizza(ingredientsWithQuantity, out ingredientsMixedLog, verbose);
            var pizzaType = "";
            // Perfect, Spoiled and Pulp map to labels; any other state leaves the label empty.
            switch (pizzaMixingResult)
            {
                case PizzaDoughState.Perfect:
                    pizzaType = "Homemade";
                    break;
                case PizzaDoughState.Spoiled:
                    pizzaType = "Spoiled";
                    break;
                case PizzaDoughState.Pulp:
                    pizzaType = "Pulp";
                    break;
            }
            
            var type = PizzaRecipeType.DoughRecipe;
            // Recipe matching runs whatever the grade, so a Pulp dough can still match a recipe.
            // doughTypeID stays -1 when nothing matches and is passed to the stats either way.
            bool doughIsCreated = EvaluateIngredientsWithRecipes(ingredientsWithQuantity, type, out var doughTypeID, out var mixedDoughRecipeEvaluationLog);
            if (doughIsCreated)
            {
                var recipe = Game.Configurations.Pizza.Recipes.GetRecipe(doughTypeID, type);
                // The recipe's id stands where a homemade grade's name does (PizzaDoughRecipe.HomemadeIcon).
                if (recipe.RecipeName != null)
                {
                    pizzaType = recipe.ID.ToString();
                }
                else
                {
                    UnityEngine.Debug.LogError("Dough type name from recipe" + doughTypeID + " is null");
                }
            }

            var canBeMixed = true;
            createdPizzaDoughStats = new PizzaDoughStats(ingredientsWithQuantity, pizzaMixingResult, doughTypeID);

            createdPizzaDoughStats.DoughType = pizzaType;
            if (verbose)
            {
                log = "Pizza created | dough spoiled:" + createdPizzaDoughStats.DoughIsSpoiled + "\n";
                log += "Pizza dough type: " + pizzaType + "\n";
                log += ingredientsMixedLog + "\n\n";
                log += mixedDoughRecipeEvaluationLog;
            }
            else
            {
                log = "";
            }
            

            return canBeMixed;
        }

        /// <summary>
        /// Folds product parts into an ID-to-quantity map. Parts that share a productID go to
        /// SafeAdd under the same key, and SafeAdd decides how they combine.
        /// </summary>
        public static Dictionary<int, float> TransformProductsToDictionaryWithvolume(List<ProductPartStats> productPartStats)
        {
            var pizzaIngredientsInfo = new Dictionary<int, float>();
            foreach (var productStat in productPartStats)
            {
                ContainerHelpers.SafeAdd(pizzaIngredientsInfo, productStat.productID, productStat.quantity);
            }
            
            return pizzaIngredientsInfo;
        }
        
        /// <summary>
        /// An ID found in the dough list is never checked against the liquid list, so dough
        /// membership wins for an ID listed in both. Returns true only when at least one dough and
        /// one liquid are present; others may be empty, and all three maps are always created.
        /// </summary>
        public static bool GetPizzaIngredientsByGroup(Dictionary<int, float> productsWithQuantity, out Dictionary<int, float> doughs, out Dictionary<int, float> liquids, out Dictionary<int, float> others)
        {
            doughs = new Dictionary<int, float>();
            liquids = new Dictionary<int, float>();
            others = new Dictionary<int, float>();
            var doughsIDs = Game.Configurations.Pizza.PizzaDoughInfo.DoughsIDs;
            var liquidsIDs = Game.Configurations.Pizza.PizzaDoughInfo.LiquidsIDs;

            foreach (var product in productsWithQuantity)
            {
                if (doughsIDs.Contains(product.Key))
                {
                    ContainerHelpers.SafeAdd(doughs, product.Key, product.Value);
                }
                else if (liquidsIDs.Contains(product.Key))
                {
                    ContainerHelpers.SafeAdd(liquids, product.Key, product.Value);
                }
                else
                {
                    ContainerHelpers.SafeAdd(others, product.Key, product.Value);
                }
            }

            return doughs.Count > 0 && liquids.Count > 0;
        }

        /// <summary>
        /// Returns the state of the dough in a pizza
        /// </summary>
        /// <param name="doughsQuantity">Amount of dough ingrediets</param>
        /// <param name="fluidsQuantity">Amount of liquids</param>
        /// <returns>State of pizza dough</returns>
        private static PizzaDoughState EvaluateDoughsToLiquidsRatio(float doughsQuantity, float fluidsQuantity, out string doughToLiquidLog)
        {
            // Grades in three tiers: inside the eatable bounds gives Perfect, otherwise inside the
            // spoiled bounds gives Spoiled, otherwise Pulp. The spoiled check runs only when the
            // eatable one fails, so the log holds one or two lines.
            doughToLiquidLog = "Doughs to Liquids ratio check\n";
            
            bool isEatableData = HasProperDoughToLiquidRatio(doughsQuantity, fluidsQuantity, Game.Configurations.Pizza.PizzaDoughInfo.eatablePizzaDoughConstants, out var eatableLog);
            doughToLiquidLog += "Eatable: " + eatableLog;
                
            if (!isEatableData)
            {
                bool isSpoiledDough = HasProperDoughToLiquidRatio(doughsQuantity, fluidsQuantity, Game.Configurations.Pizza.PizzaDoughInfo.spoiledPizzaDoughconstants, out var spoiledCheckLog);
                doughToLiquidLog += "Spoiled: " + spoiledCheckLog;
                if(!isSpoiledDough)
                    return PizzaDoughState.Pulp;
                else
                    return PizzaDoughState.Spoiled;
            }

            return PizzaDoughState.Perfect;
        }
        
        /// <summary>
        /// Returns the state of the dough in a pizza
        /// </summary>
        private static PizzaDoughState EvaluateDoughLiquiqToOthersRatio(float doughsWithLiquidsQuantity, float othersQuantity, out string dougLiquidsToOtherLog)
        {
            // Uses the same three-tier grading as the dough-to-liquid check, applied to the share
            // that dough plus liquid take of the whole mix.
            dougLiquidsToOtherLog = "Doughs and Liquids to others ratio check\n";
            
            bool isEatableData = HasProperDoughLiquidToOthersRatio(doughsWithLiquidsQuantity, othersQuantity, Game.Configurations.Pizza.PizzaDoughInfo.eatablePizzaDoughConstants, out var eatableLog);
            dougLiquidsToOtherLog += "Eatable: " + eatableLog;
            
            if (!isEatableData)
            {
                bool isSpoiledDough = HasProperDoughLiquidToOthersRatio(doughsWithLiquidsQuantity, othersQuantity, Game.Configurations.Pizza.PizzaDoughInfo.spoiledPizzaDoughconstants, out var spoiledCheckLog);
                dougLiquidsToOtherLog += "Spoiled: " + spoiledCheckLog;
                if(!isSpoiledDough)
                    return PizzaDoughState.Pulp;
                else
                    return PizzaDoughState.Spoiled;
            }

            return PizzaDoughState.Perfect;
        }
        
        /// <summary>
        /// Once both groups exist, both ratio checks run and their grades are merged. Example: 300
        /// flour, 200 water and 100 other give 300/500 = 0.6 for dough to liquid, and 500/600 ≈
        /// 0.83 for the whole-mix share.
        /// </summary>
        private static PizzaDoughState TryMixIngredientsForPizza(Dictionary<int, float> ingredients, out string log, bool verbose = true)
        {
            log = "";
            // A missing dough or liquid group is graded Pulp at once, before any ratio is
            // computed.
            if (!GetPizzaIngredientsByGroup(ingredients, out var doughs, out var liquids, out var others))
            {
                if (verbose)
                    log += "Ingredients are missing either flour or liquid";
                    
                return PizzaDoughState.Pulp;
            }
            
            var sumDoughs = doughs.Values.Sum();
            var sumLiquids = liquids.Values.Sum();
            var doughToLiquidRatrioCheckResult = EvaluateDoughsToLiquidsRatio(sumDoughs, sumLiquids, out var doughToLiquidLog);

            var sumOthers = others.Values.Sum();
            var doughLiquidToOthersRatioCheckResult = EvaluateDoughLiquiqToOthersRatio(sumDoughs + sumLiquids, sumOthers, out var dougLiquidsToOtherLog);

            if (verbose)
            {
                log += "\n" + doughToLiquidLog + "\n";
                log += dougLiquidsToOtherLog;
            }
            
            
            return EvaluateResult(doughToLiquidRatrioCheckResult, doughLiquidToOthersRatioCheckResult);
        }

        /// <summary>
        /// Walks the values in the order Enum.GetValues returns them, which is sorted by underlying
        /// value, and returns the first one that either argument equals. Of two different grades,
        /// the one with the lower underlying value wins. Perfect is reached at the end only if
        /// neither argument is a defined value.
        /// </summary>
        private static PizzaDoughState EvaluateResult(PizzaDoughState resultA, PizzaDoughState resultB)
        {
            var enumValues = Enum.GetValues(typeof(PizzaDoughState));
            foreach (var state in enumValues)
            {
                if (resultA == (PizzaDoughState)state || resultB == (PizzaDoughState)state)
                {
                    return (PizzaDoughState)state;
                }
            }

            return PizzaDoughState.Perfect;
        }

        /// <summary>
        /// Measures the fraction of the whole mix that is dough plus liquid, which is exactly 1
        /// when there are no other ingredients. Both bounds are inclusive: with min 0.7 and max
        /// 0.9, a value of 0.83 passes and 1 fails.
        /// </summary>
        private static bool HasProperDoughLiquidToOthersRatio(float doughLiquidsSum, float othersSum, PizzaDoughMixingConstants data, out string log)
        {
            var MinAcceptableDoughToLiquidsToOtherList_Ratio = data.MinAcceptableDoughWaterToIngredientsRatio;
            var doughLiquidsToOthers_Ratio = doughLiquidsSum / (doughLiquidsSum + othersSum);
            
            var doughLiquidsToOthersInRatio = doughLiquidsToOthers_Ratio >= MinAcceptableDoughToLiquidsToOtherList_Ratio 
                                         && doughLiquidsToOthers_Ratio <= data.MaxDoughLiquidToIngredientsRatio;

            log = "MinRatio: " + MinAcceptableDoughToLiquidsToOtherList_Ratio + 
                  " | Ratio: " + doughLiquidsToOthers_Ratio +
                  " | MaxRatio: " + data.MaxDoughLiquidToIngredientsRatio +
                  " | In ratio: " + doughLiquidsToOthersInRatio + "\n";
                
            return doughLiquidsToOthersInRatio;
        }

        /// <summary>
        /// Divides dough by dough plus liquid rather than by liquid alone, so non-negative inputs
        /// give a value from 0 to 1. For example, 300 flour with 200 water gives 0.6, which is
        /// checked inclusively against the configured min and max.
        /// </summary>
        private static bool HasProperDoughToLiquidRatio(float doughsSum, float liquidsSum, PizzaDoughMixingConstants data, out string log)
        {
            var DoughToLiquids_Ratio = (doughsSum / (liquidsSum + doughsSum));
            var MinAcceptableDoughToLiquids_Ratio = data.MinAcceptableDoughToWaterRatio;
            var MaxAcceptableDoughToLiquids_Ratio = data.MaxAcceptableDoughToWaterRatio;


            var doughsInRatio = DoughToLiquids_Ratio >= MinAcceptableDoughToLiquids_Ratio 
                                && DoughToLiquids_Ratio <= MaxAcceptableDoughToLiquids_Ratio;

            log = "MinRatio: " + MinAcceptableDoughToLiquids_Ratio + 
                  " | Ratio: " + DoughToLiquids_Ratio +
                  " | MaxRatio: " + MaxAcceptableDoughToLiquids_Ratio +
                  " | In ratio: " + doughsInRatio + "\n";
                
            return doughsInRatio;
        }

        /// <summary>
        /// Only the pass or fail of order.Check matters here; its three extra results are
        /// discarded.
        /// </summary>
        public static bool OrderIsAcceptable(PizzaOrderTemplate order, List<int> knownDoughRecipes, List<int> knownSauceRecipes, List<int> knownIngredientsIDs, List<ProductsCategory> productCategories, int maxNumberOfIdenticalIngredients)
        {
            return order.Check(knownDoughRecipes, knownSauceRecipes, knownIngredientsIDs, productCategories, maxNumberOfIdenticalIngredients, out _, out _, out _);
        }

        /// <summary>
        /// Keeps the input order and any duplicates.
        /// </summary>
        public static List<int> OrdersToIds(IReadOnlyList<PizzaOrderTemplate> orders)
        {
            var IDs = new List<int>();
            foreach (var order in orders)
            {
                IDs.Add(order.OrderID);
            }

            return IDs;
        }

        /// <summary>
        /// The result follows the configured order list, not the requested IDs. Requested IDs with
        /// no configured order are dropped, and repeating an ID in the request does not repeat it
        /// in the result.
        /// </summary>
        public static List<PizzaOrderTemplate> IDsToOrders(IReadOnlyList<int> ordersIDs)
        {
            List<PizzaOrderTemplate> recipes = Game.Configurations.Pizza.Orders.GetAllOrders();
            var orders = new List<PizzaOrderTemplate>();
            foreach (var recipe in recipes)
            {
                if (ordersIDs.Contains(recipe.OrderID))
                {
                    orders.Add(recipe);
                }
            }

            return orders;
        }
        
        /// <summary>
        /// Two doughs are equal when they hold the same ingredient IDs and each quantity, divided
        /// by that dough's volume for its volume level, differs by at most 0.1. Doughs of different
        /// sizes with the same proportions therefore match. A null dough, null stats or null
        /// ingredients on either side gives false.
        /// </summary>
        public static bool CompareDoughIngredients(PizzaDough dough1, PizzaDough dough2)
        {
            if (dough1?.PizzaDoughStats?.Ingredients == null || dough2?.PizzaDoughStats?.Ingredients == null)
            {
                return false;
            }

            if (dough1.PizzaDoughStats.Ingredients.Count != dough2.PizzaDoughStats.Ingredients.Count)
            {
                return false;
            }

            // Sorting by key before each map is built lets the positional comparison below line up
            // the same IDs.
            var stats1 = dough1.PizzaDoughStats.Ingredients.OrderBy(x => x.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value / dough1.VolumeLevel.GetDoughVolumeFromVolumeLevel());
            var stats2 = dough2.PizzaDoughStats.Ingredients.OrderBy(x => x.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value / dough2.VolumeLevel.GetDoughVolumeFromVolumeLevel());
            return CompareDoughIngredients(stats1,stats2);
        }
        
        private static bool CompareDoughIngredients(Dictionary<int, float> stats1, Dictionary<int, float> stats2)
        {
            if (stats1 == null || stats2 == null)
            {
                return false;
            }

            if (stats1.Count != stats2.Count)
            {
                return false;
            }

            // Compares entries position by position; with equal counts and sorted keys, a key
            // mismatch at any position means the ID sets differ. For example, 0.55 against 0.62
            // passes and 0.55 against 0.70 fails.
            for (int i = 0; i < stats1.Count; i++)
            {
                var keyA = stats1.ElementAt(i).Key;
                var keyB = stats2.ElementAt(i).Key;

                if (keyA != keyB)
                {
                    return false;
                }
                
                if (UnityEngine.Mathf.Abs(stats1[keyA] - stats2[keyB]) > 0.1f)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
