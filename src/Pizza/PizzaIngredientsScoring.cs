/*
 * Scores how well the products placed on a pizza match an order. It builds a cell with three
 * overall stages (present, proper weight, proper composition) and per-ingredient entries, which
 * the nested cell turns into UI data. GetScore takes one path: a dough-extremes failure, a perk
 * granting Gold, rejection for unaccepted ingredients, an empty pizza, or full scoring. Full
 * scoring walks each same-id product group, giving one point for presence, one for enough grams
 * and one for even spread, then averages over the ordered ingredients. Cheese is dropped from both
 * sides, and configured alternatives sets let a substitute fill an ordered ingredient's entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Pizza.OrderSummaryData;

namespace Pizza
{
    using static OrderSummaryDataScoreCell;

    public class PizzaIngredientsScoring : IScorablePizzaComponent
    {
        /// <summary>
        /// Score cell extended with per-ingredient entries, keyed by product id, each a list of
        /// label and pass-flag pairs.
        /// </summary>
        [Serializable]
        public class OrderSummaryDataIngredientScoreCell : OrderSummaryDataScoreCell
        {
            public Dictionary<int, List<StringWithScore>> ingredientScores { get; set; } = new Dictionary<int, List<StringWithScore>>();

            /// <summary>
            /// Builds one UI row per entry of the given ingredient, or an empty array when the id
            /// has no entries. Hover priority is 1 for a passed entry and 0 for a failed one.
            /// Unwanted-ingredient entries get int.MinValue whatever their flag.
            /// </summary>
            public PizzaOrderResultElement.ResultUIData[] ConvertIngredientResultToUIData(int key)
            {
                PizzaOrderResultElement.ResultUIData[]
                    resultUIData = Array.Empty<PizzaOrderResultElement.ResultUIData>();

                if (this.ingredientScores.TryGetValue(key, out var scores))
                {
                    resultUIData = new PizzaOrderResultElement.ResultUIData[scores.Count];

                    for (int i = 0; i < scores.Count; i++)
                    {
                        int onHoverPriority = string.Equals(scores[i].Key, INGREDIENTS_UNWANTED) ? int.MinValue : (scores[i].Value ? 1 : 0);
                        resultUIData[i] = new PizzaOrderResultElement.ResultUIData(
                            GUI.PhoneUI.PizzaOrderResultSet.ResultSetUIData.CreateResult(scores[i].Value),
                            GUI.PhoneUI.PizzaOrderResultSet.ResultSetUIData.CreateOnHover(scores[i].Key, onHoverPriority),
                            GUI.PhoneUI.PizzaOrderResultSet.ResultSetUIData.CreateOnHoverExit());
                    }
                }

                return resultUIData;
            }
        }

        /// <summary>
        /// Pizza being scored; set only by the second constructor and read by GetScore,
        /// ScoreQuantity and ScoreDistribution.
        /// </summary>
        private PizzaBase pizza;

        /// <summary>
        /// Keys for the three overall stages and the matching per-ingredient entries;
        /// ConvertIngredientResultToUIData also passes them as hover content.
        /// </summary>
        private const string INGREDIENTS_PRESENT = "Pizza_DLC_ingredientScoring_IngredientPresent";
        private const string INGREDIENTS_PROPER_WEIGHT = "Pizza_DLC_ingredientScoring_IngredientProperWeight";
        private const string INGREDIENTS_PROPER_COMPOSITION = "Pizza_DLC_ingredientScoring_IngredientProperComposition";
        /// <summary>
        /// Label for every entry of an ingredient the order does not accept.
        /// </summary>
        private const string INGREDIENTS_UNWANTED = "Pizza_DLC_ingredientScoring_unwantedIngredientOnPizza";
        /// <summary>
        /// Label for every entry when the max ingredients perk grants Gold.
        /// </summary>
        private const string CHEF_KNOWS_BEST = "Pizza_DLC_ratingChefKnows";

        public PizzaIngredientsScoring()
        {
        }

        public PizzaIngredientsScoring(PizzaBase pizza)
        {
            this.pizza = pizza;
        }

        /// <summary>
        /// Gives each ingredient id a fresh list with one entry per info label, all carrying the
        /// same flag, so three labels give three entries. Ids must be distinct, since
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private Dictionary<int, List<StringWithScore>> GetIngredientScoreSetup(IEnumerable<int> ingredients, bool value, params string[] infos)
        {
            var result = new Dictionary<int, List<StringWithScore>>();

            foreach (var ingredient in ingredients)
            {
                var values = new List<StringWithScore>();
                for (int i = 0; i < infos.Length; i++)
                {
                    values.Add(new StringWithScore(infos[i], value));
                }

                result.Add(ingredient, values);
            }
            return result;
        }

        /// <summary>
        /// Works on non-cheese ids. Anything on the pizza that lies outside the order and the
        /// merged alternatives sets is unwanted, and an empty pizza has none. For example, take
        /// order [A] and alternatives set {A, B}. With pizza [B], A is missing from the set, so the
        /// set is merged and B is accepted. With pizza [A, B], the whole set is present, so only A
        /// is accepted and B is unwanted.
        /// </summary>
        private bool PizzaContainsUnwantedIngredients(List<int> orderIngredients, List<int> pizzaIngredients, out List<int> unwantedIngredients)
        {
            unwantedIngredients = new List<int>();
            List<int> alternativeIds = RetrieveAlternativeIngredientsIds(orderIngredients, pizzaIngredients);

            if (pizzaIngredients.Count > 0)
            {
                // Except yields each id once, which GetIngredientScoreSetup needs for its
                // dictionary keys.
                unwantedIngredients = pizzaIngredients.Except(alternativeIds).ToList();
            }

            return unwantedIngredients.Count > 0;
        }

        /// <summary>
        /// Every alternatives group that has an id missing from the pizza is merged with the
        /// order. If no group matches, only the ordered ingredients are accepted, and anything
        /// else on the pizza counts as unwanted.
        /// </summary>
        private static List<int> RetrieveAlternativeIngredientsIds(List<int> orderIngredients, List<int> pizzaIngredients)
        {
            List<int> alternativeIds = new List<int>(orderIngredients);
            var productIds = Game.Configurations.Pizza.Products.ProductsAlternativesIds;

            for (int i = 0; i < productIds.Count; i++)
            {
                if (productIds[i].ProductAlternativesIds.Except(pizzaIngredients).Count() > 0)
                {
                    // Union returns each id once, so repeated order ids collapse here; callers
                    // only test membership.
                    alternativeIds = alternativeIds.Union(productIds[i].ProductAlternativesIds).ToList();
                }
            }

            return alternativeIds;
        }

        /// <summary>
        /// Removes ids belonging to the pizza content's "Cheese" product category and keeps the
        /// others in order, repeats included.
        /// </summary>
        private List<int> GetListExcludingCheese(IReadOnlyCollection<int> orderIngredients)
        {
            IReadOnlyList<int> cheeseIds = Game.Configurations.Common.Products.GetProductsCategoriesByContentID("pizza").Find(value => value.GroupName == "Cheese").ProductsIDs;

            List<int> ingredientsWithoutCheese = new List<int>();

            foreach (int orderIngredient in orderIngredients)
            {
                if (!cheeseIds.Contains(orderIngredient))
                {
                    ingredientsWithoutCheese.Add(orderIngredient);
                }
            }

            return ingredientsWithoutCheese;
        }

        /// <summary>
        /// The order of checks matters. The dough check runs first, so a failed dough overrides
        /// everything. The perk is checked before the pizza is examined. Unwanted ingredients are
        /// rejected before any entries are built for the ordered ingredients.
        /// </summary>
        public OrderSummaryDataScoreCell GetScore(PizzaOrder pizzaOrder)
        {
            OrderSummaryDataScoreCell outputScore;
            // outputScore matters only on the failure path, where its stages are carried into the
            // result.
            bool shouldFailDueToPizzaExtrems = PizzaDoughScore.ShouldFailDueToPizzaExtrems(pizza, ScoreSourceType.Ingredient, out outputScore);

            if (shouldFailDueToPizzaExtrems)
            {
                return GenerateFailedResult(pizzaOrder, outputScore);
            }

            OrderSummaryDataIngredientScoreCell result = InitializeResult();

            // Repeated ids mark extra portions, so they are kept here; GetIngredientScoreSetup is
            // given distinct ids to avoid a duplicate key.
            List<int> listOfOrderIngredients = GetListExcludingCheese(pizzaOrder.Ingredients).ToList();
            
            if (SkillSystem.TryGetPerkStatic<MaxIngredientsScorePizzaPerk>(out var perk) && perk.IsUnlock)
            {
                return GeneratePerfectResultByPerk(result, listOfOrderIngredients);
            }

            // Grouping still includes cheese, so a pizza holding only cheese takes the scoring
            // branch below rather than the empty-pizza one.
            Dictionary<int, List<IPizzaDecorationProduct>> groupedProductsByID = pizza.PizzaIngredientsComponent.GroupProductsByID();
            var listOfProducts = GetListExcludingCheese(groupedProductsByID.Keys.ToList());

            if (PizzaContainsUnwantedIngredients(listOfOrderIngredients, listOfProducts, out List<int> unwanted))
            {
                return GenerateUnwantedIngredientResult(result, unwanted);
            }

            // Every distinct ordered ingredient starts failed on all three entries; later steps
            // mark the passes.
            result.ingredientScores = GetIngredientScoreSetup(listOfOrderIngredients.Distinct(), false, INGREDIENTS_PRESENT, INGREDIENTS_PROPER_WEIGHT, INGREDIENTS_PROPER_COMPOSITION);

            if (groupedProductsByID.Count > 0)
            {
                return GenerateResultForProperIngredients(groupedProductsByID, listOfOrderIngredients, listOfProducts, result);
            }
            else
            {
                return GenerateNoIngredientsResult(result);
            }
        }

        /// <summary>
        /// Empty pizza: every stage fails and the score stays None, while the per-ingredient
        /// entries keep their all-failed setup.
        /// </summary>
        private static OrderSummaryDataScoreCell GenerateNoIngredientsResult(OrderSummaryDataIngredientScoreCell result)
        {
            result.StagesResult.First(x => x.Key.Equals(INGREDIENTS_PRESENT)).SetValue(false);
            result.StagesResult.First(x => x.Key.Equals(INGREDIENTS_PROPER_WEIGHT)).SetValue(false);
            result.StagesResult.First(x => x.Key.Equals(INGREDIENTS_PROPER_COMPOSITION)).SetValue(false);
            result.Score = ScoreType.None;
            return result;
        }

        /// <summary>
        /// Accumulates per-group points and a count of failed ingredients through ref parameters,
        /// then hands both to the configured capping rule. Each overall stage turns false as soon
        /// as any one ingredient fails it.
        /// </summary>
        private OrderSummaryDataScoreCell GenerateResultForProperIngredients(Dictionary<int, List<IPizzaDecorationProduct>> groupedProductsByID, List<int> orderIngredients, List<int> pizzaIngredients, OrderSummaryDataIngredientScoreCell result)
        {
            float ingredientsScore = 0;
            int numberOfTotallyFailedIngredients = 0;

            foreach (KeyValuePair<int, List<IPizzaDecorationProduct>> ingredientsGroup in groupedProductsByID)
            {
                ScoreIngredient(orderIngredients, pizzaIngredients, ingredientsGroup, groupedProductsByID, result, ref numberOfTotallyFailedIngredients, ref ingredientsScore);
            }

            // Ordered ingredients whose present entry is still unset were never placed.
            foreach (List<StringWithScore> scores in result.ingredientScores.Values)
            {
                if (!scores.Find(data => data.Key == INGREDIENTS_PRESENT).Value)
                {
                    numberOfTotallyFailedIngredients++;
                    result.StagesResult.First(x => x.Key.Equals(INGREDIENTS_PRESENT)).SetValue(false);
                }
            }

            // Averages over distinct ordered ingredients, not placed ones; each ingredient
            // contributes 1 to 3. For example, with two ordered items scoring 3 and 1, the average
            // is 2. An order with no ingredients other than cheese keeps the sum, which is 0.
            int numberOfOrderedIngredients = orderIngredients.Distinct().Count();
            if (numberOfOrderedIngredients > 0)
            {
                ingredientsScore /= numberOfOrderedIngredients;
            }

            // The configured rule maps the averaged points and the failed count to a ScoreType.
            result.Score = Game.Configurations.Pizza.Constants.PizzaIngredientsScoringConstants.GetCappedScore(ingredientsScore, numberOfTotallyFailedIngredients);
            return result;
        }

        /// <summary>
        /// Score None with only the unwanted ids listed, each holding three failed unwanted
        /// entries. The overall stages stay as initialised, all passed.
        /// </summary>
        private OrderSummaryDataScoreCell GenerateUnwantedIngredientResult(OrderSummaryDataIngredientScoreCell result, List<int> unwanted)
        {
            result.Score = ScoreType.None;
            result.ingredientScores = GetIngredientScoreSetup(unwanted, false, INGREDIENTS_UNWANTED, INGREDIENTS_UNWANTED, INGREDIENTS_UNWANTED);
            return result;
        }

        /// <summary>
        /// Marks every distinct ordered non-cheese ingredient as passed under the chef label,
        /// without looking at the pizza.
        /// </summary>
        private OrderSummaryDataScoreCell GeneratePerfectResultByPerk(OrderSummaryDataIngredientScoreCell result, List<int> orderIngredients)
        {
            result.Score = ScoreType.Gold;
            result.ingredientScores = GetIngredientScoreSetup(orderIngredients.Distinct(), true, CHEF_KNOWS_BEST, CHEF_KNOWS_BEST, CHEF_KNOWS_BEST);

            return result;
        }

        /// <summary>
        /// Builds a fresh cell that shares the dough check's stage list. Every ordered non-cheese
        /// ingredient gets three failed entries labelled with that list's first key. The dough
        /// result must hold at least one stage, or the index into StagesResult throws.
        /// </summary>
        private OrderSummaryDataScoreCell GenerateFailedResult(PizzaOrder pizzaOrder, OrderSummaryDataScoreCell outputScore)
        {
            OrderSummaryDataIngredientScoreCell output = new OrderSummaryDataIngredientScoreCell()
            {
                SourceType = ScoreSourceType.Ingredient,
                Score = ScoreType.None,
                StagesResult = outputScore.StagesResult,
                ingredientScores = new Dictionary<int, List<StringWithScore>>()
            };

            string key = output.StagesResult[0].Key;
            output.ingredientScores = GetIngredientScoreSetup(GetListExcludingCheese(pizzaOrder.Ingredients).Distinct().ToList(), false, key, key, key);
            return output;
        }

        /// <summary>
        /// All three stages start passed, in a fixed order; later scoring steps only ever set them
        /// false.
        /// </summary>
        private static OrderSummaryDataIngredientScoreCell InitializeResult()
        {
            OrderSummaryDataIngredientScoreCell output = new OrderSummaryDataIngredientScoreCell();
            output.SourceType = ScoreSourceType.Ingredient;
            output.Score = ScoreType.None;
            output.StagesResult = new List<StringWithScore>();
            output.ingredientScores = new Dictionary<int, List<StringWithScore>>();
            output.StagesResult.Add(new StringWithScore(INGREDIENTS_PRESENT, true));
            output.StagesResult.Add(new StringWithScore(INGREDIENTS_PROPER_WEIGHT, true));
            output.StagesResult.Add(new StringWithScore(INGREDIENTS_PROPER_COMPOSITION, true));
            return output;
        }

        /// <summary>
        /// Scores one same-id product group and skips any group the order does not accept. An
        /// accepted group scores 1 for being present, plus 1 for enough grams and 1 for proper
        /// spread, giving 1 to 3 points added to the running total.
        /// </summary>
        private void ScoreIngredient(List<int> orderIngredients, List<int> pizzaIngredients, KeyValuePair<int, List<IPizzaDecorationProduct>> ingredientsGroup, Dictionary<int, List<IPizzaDecorationProduct>> groupedProductsByID, OrderSummaryDataIngredientScoreCell result, ref int numberOfTotallyFailedIngredients, ref float totalIngredientsScore)
        {
            // Recomputed for each group from the same inputs, so every group sees the same
            // accepted set. Cheese groups are skipped unless an accepted alternatives set lists
            // their ids.
            var listOfAlternateIngredientIds = RetrieveAlternativeIngredientsIds(orderIngredients, pizzaIngredients);

            if (!listOfAlternateIngredientIds.Contains(ingredientsGroup.Key))
            {
                return;
            }

            List<StringWithScore> ingredientToScore = GetIngredientToScore(ingredientsGroup, groupedProductsByID, result);

            // Accepted alternatives with no ordered entry to fill add nothing to the score.
            if (ingredientToScore.Count == 0)
            {
                return;
            }

            float ingredientScore = 1;
            // Total grams of all products with this id, which ScoreQuantity compares against the
            // ordered portions.
            var ingredientsQuantity = ingredientsGroup.Value.Sum(data => data.GramsQuantity);

            ingredientScore = ScoreQuantity(ingredientsGroup, result, orderIngredients, ingredientsQuantity, ingredientScore, ingredientToScore);

            ingredientScore = ScoreDistribution(ingredientsGroup, result, ingredientScore, ingredientToScore);

            if (ingredientScore == 0)
            {
                numberOfTotallyFailedIngredients++;
            }

            totalIngredientsScore += ingredientScore;
        }

        private static List<StringWithScore> GetIngredientToScore(KeyValuePair<int, List<IPizzaDecorationProduct>> ingredientsGroup, Dictionary<int, List<IPizzaDecorationProduct>> groupedProductsByID, OrderSummaryDataIngredientScoreCell result)
        {
            List<StringWithScore> ingredientToScore = new List<StringWithScore>();

            var productsAlternativesIds = Game.Configurations.Pizza.Products.ProductsAlternativesIds;
            
            // The last alternatives group's lookup that finds scored entries is kept. Otherwise
            // the ingredient's own entries are used, or the list stays empty if it was not ordered.
            for (int i = 0; i < productsAlternativesIds.Count; i++)
            {
                List<StringWithScore> desiredElements = RetrieveDesiredElements(i, groupedProductsByID, ingredientsGroup, result);

                // A set that does not contain this group's id still looks up the group's own key,
                // so an ordered ingredient is found on every iteration.
                if (desiredElements != null)
                {
                    ingredientToScore = desiredElements;
                    // The list is the one stored in result.ingredientScores, not a copy. Marking
                    // present here therefore reaches the ordered ingredient's entries, which the
                    // later missing-ingredient sweep reads.
                    ingredientToScore.Find(data => data.Key == INGREDIENTS_PRESENT).SetValue(true);
                }
            }

            // Reached when every set lookup returned null, for instance when no alternatives sets
            // are configured.
            if (ingredientToScore.Count == 0 && result.ingredientScores.TryGetValue(ingredientsGroup.Key, out var ownScores))
            {
                ingredientToScore = ownScores;
                ingredientToScore.Find(data => data.Key == INGREDIENTS_PRESENT).SetValue(true);
            }

            return ingredientToScore;
        }

        /// <summary>
        /// Adds a point when this id's products are spread properly around the pizza. The spread is
        /// tested from the pizza's position along its reversed forward axis with the configured cut
        /// angle. Otherwise the composition stage fails for the whole order.
        /// </summary>
        float ScoreDistribution(KeyValuePair<int, List<IPizzaDecorationProduct>> ingredientsGroup, OrderSummaryDataIngredientScoreCell result, float ingredientScore, List<StringWithScore> stringsWithScores)
        {
            if (PizzaCompositionCheck.CheckProductsComposition(pizza.transform.position, -pizza.transform.forward, ingredientsGroup.Value, Game.Configurations.Pizza.Constants.PizzaIngredientsScoringConstants.ScoringCutsAngle, true).HasProperDistribution)
            {
                ingredientScore++;
                stringsWithScores.Find(data => data.Key == INGREDIENTS_PROPER_COMPOSITION).SetValue(true);
            }
            else
            {
                result.StagesResult.First(x => x.Key.Equals(INGREDIENTS_PROPER_COMPOSITION)).SetValue(false);
            }

            return ingredientScore;
        }

        /// <summary>
        /// Wanted portions are how often the id repeats in the order; for example, a 50 g portion
        /// ordered twice needs at least 100 g. An accepted alternative absent from the order counts
        /// zero portions, so its weight is compared against zero.
        /// </summary>
        private float ScoreQuantity(KeyValuePair<int, List<IPizzaDecorationProduct>> ingredientsGroup, OrderSummaryDataIngredientScoreCell result, List<int> orderIngredientsWithVariants, float ingredientsQuantity, float ingredientScore, List<StringWithScore> stringsWithScores)
        {
            int numberOfWantedPortions = orderIngredientsWithVariants.Count(id => id == ingredientsGroup.Key);

            if (HasValidIngredientQuantity(ingredientsGroup.Key, ingredientsQuantity, pizza.PizzaSize, numberOfWantedPortions))
            {
                ingredientScore++;
                stringsWithScores.Find(data => data.Key == INGREDIENTS_PROPER_WEIGHT).SetValue(true);
            }
            else
            {
                result.StagesResult.First(x => x.Key.Equals(INGREDIENTS_PROPER_WEIGHT)).SetValue(false);
            }

            return ingredientScore;
        }

        /// <summary>
        /// When the group belongs to alternative set i, it uses the first scored id in the last
        /// matching set, so an alternative fills in the ordered item's entries. Otherwise it
        /// looks the key up directly. Either way it returns null when no entry was scored.
        /// </summary>
        private static List<StringWithScore> RetrieveDesiredElements(int i, Dictionary<int, List<IPizzaDecorationProduct>> groupedProductsByID, KeyValuePair<int, List<IPizzaDecorationProduct>> ingredientsGroup, OrderSummaryDataIngredientScoreCell result)
        {
            var productsAlternativesIds = Game.Configurations.Pizza.Products.ProductsAlternativesIds;
            List<StringWithScore> stringsWithScores = new List<StringWithScore>();
            List<int> temporalAlternativeIdsStorage = new List<int>();

            // Whenever any group on the pizza belongs to set i, the storage becomes that set's
            // ids. The loop only chooses between that set and an empty list.
            foreach (int key in groupedProductsByID.Keys)
            {
                if (productsAlternativesIds[i].ProductAlternativesIds.Contains(key))
                {
                    temporalAlternativeIdsStorage = productsAlternativesIds[i].ProductAlternativesIds;
                }
            }

            if (productsAlternativesIds[i].ProductAlternativesIds.Contains(ingredientsGroup.Key))
            {
                // The set's own order decides which ordered member a substitute fills; the first
                // id with entries wins.
                for (int j = 0; j < temporalAlternativeIdsStorage.Count; j++)
                {
                    // A failed TryGetValue sets the out list to null, so when no id matches the
                    // method returns null.
                    if (result.ingredientScores.TryGetValue(temporalAlternativeIdsStorage[j], out stringsWithScores))
                    {
                        break;
                    }
                }
            }
            else
            {
                // Also null when the key was not ordered.
                result.ingredientScores.TryGetValue(ingredientsGroup.Key, out stringsWithScores);
            }

            return stringsWithScores;
        }

        /// <summary>
        /// Passes when the grams on the pizza reach the configured per-size portion times the
        /// wanted portion count; exactly equal passes.
        /// </summary>
        public bool HasValidIngredientQuantity(int ingredientID, float ingredientQuantity, PizzaSize pizzaSize, int numberOfWantedPortions)
        {
            return Game.Configurations.Pizza.Products.GetProductPortionForPizzaSize(ingredientID, pizzaSize, false) * numberOfWantedPortions <= ingredientQuantity;
        }
    }
}
