/*
 * Represents an addon on a dish, matched to recipes by addon type alone. It contributes no
 * products, no mass and no categories. With an empty category list, DishElement scoring returns
 * the configured base score with empty requirements, and the addon never rejects evaluation.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Sushi.DishEvaluation
{
	public class DishAddon : DishElement
	{
		[JsonProperty]
		private SushiAddonType addonType;

		public override SushiRecipe.Type RecipeType => SushiRecipe.Type.Addon;
		[JsonIgnore]
		public SushiAddonType AddonType => addonType;

		public override RecipeMatchResult MatchRecipe(SushiRecipe sushiRecipe)
		{
			// An addon of type Unknown never matches; the match difference is always 0.
			return new RecipeMatchResult(
				sushiRecipe.RecipeType == SushiRecipe.Type.Addon &&
				addonType != SushiAddonType.Unknown &&
				sushiRecipe.GetAddonType() == addonType, 0.0f);
		}

		/// <summary>
		/// Adds nothing to the caller's list.
		/// </summary>
		public override void GetAllProductIds(List<int> result)
		{
		}

		public override float GetProductMass(int productId)
		{
			return 0.0f;
		}

		public override bool ShouldRejectEvaluation()
		{
			return false;
		}

		protected override List<CategoryEvaluationData> GetCategoryEvaluationResults()
		{
			return new List<CategoryEvaluationData>();
		}

		protected override List<CategoryEvaluationData> GetCategoryEvaluationResults(SushiRecipe sushiRecipe)
		{
			return new List<CategoryEvaluationData>();
		}
	}
}
