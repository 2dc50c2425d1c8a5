/*
 * Represents a sashimi dish made of a single product, serialized through its private field. It
 * matches a sashimi recipe by pairing that product with the recipe's base product. Evaluation
 * covers only preparation mistakes, reported at dish level with an empty per-product map.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Sushi.DishEvaluation
{
    public class DishSashimi : DishElement
    {
        [JsonIgnore]
        public SushiProductData SashimiProductData { get { return sashimiProductData; } }
        public override SushiRecipe.Type RecipeType => SushiRecipe.Type.Sashimi;

        [JsonProperty]
        private SushiProductData sashimiProductData;

        public DishSashimi(SushiProductData sashimiProductData)
		{
            this.sashimiProductData = sashimiProductData;
        }

        public override RecipeMatchResult MatchRecipe(SushiRecipe sushiRecipe)
        {
            // Any non-sashimi recipe is a mismatch without comparing products.
            if (sushiRecipe.RecipeType != SushiRecipe.Type.Sashimi)
                return RecipeMatchResult.Mismatched;

            PairMatchResult pairMatchResult = DishEvaluationMethods.MatchPair(sushiRecipe.BaseProductData, sashimiProductData);
            return new RecipeMatchResult(pairMatchResult);
        }

		public override void GetAllProductIds(List<int> result)
		{
			result.Add(sashimiProductData.ProductId);
		}

		public override float GetProductMass(int productId)
		{
            // Only the dish's own product has mass; any other id yields 0.
            if (productId != sashimiProductData.ProductId)
                return 0;

			return sashimiProductData.Quantity;
		}

		public override bool ShouldRejectEvaluation()
		{
			return DishEvaluationCalculations.ReachedEvaluationRejectionThermals(sashimiProductData.ProductPartStats);
		}

		protected override List<CategoryEvaluationData> GetCategoryEvaluationResults()
		{
            return new List<CategoryEvaluationData>() { EvaluateMistakesInArt() };
		}

		/// <summary>
		/// The recipe is not consulted, so evaluation is the same with or without one.
		/// </summary>
		protected override List<CategoryEvaluationData> GetCategoryEvaluationResults(SushiRecipe sushiRecipe)
		{
            return new List<CategoryEvaluationData>() { EvaluateMistakesInArt() };
		}

		private CategoryEvaluationData EvaluateMistakesInArt()
        {
            DishEvaluationCalculations.CheckRequirements(sashimiProductData, out RequirementType productRequirementsChecked, out RequirementType productRequirementsFailed);
            RequirementsData productRequirements = new RequirementsData();
            // Each failed requirement flag counts once, and that count drives the mistakes-in-art
            // penalty and the critical flag.
            productRequirements.SetRequirementsFailed(productRequirementsChecked, productRequirementsFailed);

            float mistakesInArt = DishEvaluationCalculations.CalculateMistakesInArtPenalty(productRequirements.FailedRequirementCount, out bool criticalError);
            return new CategoryEvaluationData(EvaluationCategoryType.MistakesInArt, mistakesInArt, criticalError, productRequirements, new Dictionary<int, RequirementsData>()); ;
        }
    }
}
