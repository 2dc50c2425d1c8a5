/*
 * Gathers what the order details screen shows about a served dish: name id, rating, rewards,
 * optional time and one row per component. Two factories build it from serve results; the order
 * variant looks up the order's sushi set and duration through the current game service, while the
 * regular variant has neither time nor set. Component rows come only from evaluations whose
 * matched recipe exists in the recipe configuration, each carrying the localization ids of failed
 * requirements. Recipe details are built from the set on first access.
 */
using System.Collections.Generic;
using Sushi.Configuration;
using Sushi.DishEvaluation;

namespace Sushi.GUI.Phone.Orders.DetailsView
{
    public class DishDetailsViewData
    {
        /// <summary>
        /// Cache for the getter below; stays null while there is no set.
        /// </summary>
        private RecipeDetails.RecipeDetailsData recipeDetailsData;

        public RecipeDetails.RecipeDetailsData RecipeDetailsData
        {
            get
            {
                // Built on the first read and reused afterwards; without a set the getter returns
                // null, which is why CanDisplayRecipeDetails checks Set.
                if(recipeDetailsData == null && Set != null)
                {
                    recipeDetailsData = RecipeDetails.RecipeDetailsData.FromSet(Set);
                }
                return recipeDetailsData;
            }
        }

        public bool CanDisplayRecipeDetails => Set != null;
        public string DishLocId { get; }
        public float Rating { get; }
        public int XpReward { get; }
        public bool HasTime { get; }
        public float Time { get; }
        public int MoneyReward { get; }
        public IReadOnlyList<DishComponentData> Components { get; }
        private SushiSet Set { get; }

        public DishDetailsViewData(string dishLocId, float rating, int xpReward, float? time, int moneyReward,
            IReadOnlyList<DishComponentData> components, SushiSet set = null)
        {
            DishLocId = dishLocId;
            Rating = rating;
            XpReward = xpReward;
            // A null time gives HasTime false and Time 0.
            HasTime = time.HasValue;
            Time = time ?? 0;
            MoneyReward = moneyReward;
            Components = components;
            Set = set;
        }

        /// <summary>
        /// The order's set and duration are looked up by unique id. If the order is not found,
        /// no set is passed on.
        /// </summary>
        public static DishDetailsViewData FromOrderServeResult(OrderDishServeResult serveResult)
        {
            int orderId = serveResult.OrderUniqueId;
            SushiSet set = Game.CurrentSushiGameService.Orders.TryGetOrderData(orderId, out SushiOrderData orderData)
                ? orderData.Set : null;
            // The duration goes to the constructor as a plain float, so order results always get
            // HasTime true, even when this lookup fails.
            Game.CurrentSushiGameService.Orders.TryGetOrderDuration(orderId, out float duration);

            // Built from the same evaluation list as the regular variant, so both kinds of result
            // show rows the same way.
            var componentsData = CreateComponentsData(serveResult.DishEvaluationData.ElementEvaluationDataCollection);

            // set?.LocalizationId gives a null name id when the order was not found.
            return new DishDetailsViewData(set?.LocalizationId, serveResult.DishEvaluationData.Score,
                serveResult.ExpReward, duration, (int)serveResult.MoneyReward, componentsData, set);
        }

        public static DishDetailsViewData FromOrderServeResult(RegularDishServeResult serveResult)
        {
            return new DishDetailsViewData(serveResult.GetDishLocId(), serveResult.DishEvaluationData.Score,
                serveResult.ExpReward,null, (int)serveResult.MoneyReward,
                CreateComponentsData(serveResult.DishEvaluationData.ElementEvaluationDataCollection));
        }

        private static List<DishComponentData> CreateComponentsData(IReadOnlyList<DishElementEvaluationData> evaluations)
        {
            var displayData = new List<DishComponentData>();
            SushiRecipesConfiguration recipes = Game.Configurations.Sushi.Recipes;

            foreach(var evaluationData in evaluations)
            {
                // Evaluations without a matched recipe, or whose recipe id is missing from the
                // configuration, are skipped, so the list can hold fewer rows than there are
                // evaluations.
                if(evaluationData.HasMatchedRecipe && recipes.TryGetSushiRecipe(evaluationData.MatchedRecipeId, out SushiRecipe sushiRecipe))
                {
                    displayData.Add(new DishComponentData(sushiRecipe.RecipeNameLocId, sushiRecipe.SmallIcon,
                        GetFailedRequirementStrings(evaluationData)));
                }
            }

            return displayData;
        }

        private static List<string> GetFailedRequirementStrings(DishElementEvaluationData evaluationData)
        {
            var result = new List<string>();
            // Failed element requirement ids come first, then those of each product requirement in
            // the order Values enumerates them, all appended to one list.
            DishPresentationUtils.GetFailedRequirementsLocIds(result, evaluationData.ElementRequirements);

            foreach(RequirementsData productRequirement in evaluationData.ProductRequirements.Values)
            {
                DishPresentationUtils.GetFailedRequirementsLocIds(result, productRequirement);
            }

            return result;
        }
    }
}
