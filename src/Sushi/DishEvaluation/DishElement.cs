/*
 * Base for the parts of a dish that can be scored. Subclasses supply recipe matching, product ids
 * and masses, a rejection check and the category results. Both public CalculateScore overloads
 * pick a configured base score and a category list, one with a recipe and one without. They pass
 * these to one private routine, which merges requirement flags, averages the weighted penalties
 * and applies critical-error deductions into a DishElementEvaluationData.
 */
using System;
using System.Collections.Generic;

namespace Sushi.DishEvaluation
{
	[Serializable]
	public abstract class DishElement
	{
		public abstract SushiRecipe.Type RecipeType { get; }

		public abstract RecipeMatchResult MatchRecipe(SushiRecipe sushiRecipe);
		public abstract void GetAllProductIds(List<int> result);
		public abstract float GetProductMass(int productId);
		public abstract bool ShouldRejectEvaluation();

		public DishElementEvaluationData CalculateScore()
		{
			//All sushi start at the base value and get all deductions from there
			float scoreBaseValue = Game.Configurations.Sushi.DishEvaluation.ConfigData.ScoreWithoutRecipeCategoryBaseValue;

			//Get category results
			List<CategoryEvaluationData> categoryEvaluationResults = GetCategoryEvaluationResults();

			//Calculate score
			DishElementEvaluationData result = CalculateScore(categoryEvaluationResults, scoreBaseValue, false, -1);

			return result;
		}

		public DishElementEvaluationData CalculateScore(SushiRecipe sushiRecipe)
		{
			//All sushi start at the base value and get all deductions from there
			float scoreBaseValue = Game.Configurations.Sushi.DishEvaluation.ConfigData.ScoreWithRecipeCategoryBaseValue;

			//Get category results
			List<CategoryEvaluationData> categoryEvaluationResults = GetCategoryEvaluationResults(sushiRecipe);

			//Calculate score
			DishElementEvaluationData result = CalculateScore(categoryEvaluationResults, scoreBaseValue, true, sushiRecipe.RecipeId);

			return result;
		}

		private DishElementEvaluationData CalculateScore(List<CategoryEvaluationData> categoryEvaluationResults, float scoreBaseValue, bool hasMatchedRecipe, int matchedRecipeId)
		{
			//Calculate score
			float totalScore = 0.0f;
			float totalScoreWeights = 0.0f;
			// Per-product flags from every category are OR-merged, so a product that fails a
			// requirement in any category keeps that failure in the combined result.
			Dictionary<int, RequirementsData> productIdToOverallRequirementsData = new Dictionary<int, RequirementsData>();
			foreach (CategoryEvaluationData categoryEvaluationData in categoryEvaluationResults)
			{
				foreach (KeyValuePair<int, RequirementsData> pair in categoryEvaluationData.ProductRequirementsData)
				{
					if (!productIdToOverallRequirementsData.ContainsKey(pair.Key))
					{
						productIdToOverallRequirementsData.Add(pair.Key, new RequirementsData());
					}

					productIdToOverallRequirementsData[pair.Key].SetRequirementsFailed(pair.Value.CheckedRequirements, pair.Value.FailedRequirements);
				}
			}
			
			// Each category scores (base minus penalty) times its weight, floored at zero, and the
			// sum is divided by the summed weights. Example: base 100, Mass penalty 20 with weight
			// 1, and MistakesInArt penalty 120 with weight 2 give 80 plus 0, divided by 3, which
			// is about 26.7.
			foreach (CategoryEvaluationData categoryEvaluationData in categoryEvaluationResults)
			{
				float scoreWeight = GetCategoryWeight(categoryEvaluationData.EvaluationCategory);
				totalScore += UnityEngine.Mathf.Max((scoreBaseValue - categoryEvaluationData.PenaltyValue) * scoreWeight, 0.0f);
				totalScoreWeights += scoreWeight;
			}
			// With no categories, as for an addon, the base value stands as the score untouched.
			if (categoryEvaluationResults.Count > 0)
			{
				totalScore /= totalScoreWeights;
			}
			else
			{
				totalScore = scoreBaseValue;
			}
			// Each category flagged critical subtracts the configured penalty once, flooring at
			// zero after each step, so two critical categories subtract it twice.
			foreach (CategoryEvaluationData categoryEvaluationData in categoryEvaluationResults)
			{
				if (!categoryEvaluationData.CriticalError)
				{
					continue;
				}
				
				totalScore -= Game.Configurations.Sushi.DishEvaluation.ConfigData.ScorePenalties.CriticalErrorPenalty;
				totalScore = UnityEngine.Mathf.Max(totalScore, 0.0f);
			}

			// Element-level flags from all categories are OR-merged in the same way as the
			// per-product ones.
			RequirementsData finalElementRequirementsData = new RequirementsData();
			foreach (CategoryEvaluationData categoryEvaluationData in categoryEvaluationResults)
			{
				finalElementRequirementsData.SetRequirementsFailed(categoryEvaluationData.ElementRequirementsData.CheckedRequirements, categoryEvaluationData.ElementRequirementsData.FailedRequirements);
			}

			// When there is no recipe, the -1 passed in is not used; the recipe-less constructor
			// sets MatchedRecipeId to -1 itself.
			if (hasMatchedRecipe)
			{
				return new DishElementEvaluationData(this, matchedRecipeId, finalElementRequirementsData, productIdToOverallRequirementsData, totalScore);
			}
			else
			{
				return new DishElementEvaluationData(this, finalElementRequirementsData, productIdToOverallRequirementsData, totalScore);
			}
		}

		/// <summary>
		/// Only Mass, Thermals and MistakesInArt have weights, and any other category type throws,
		/// so a new category type needs a case here before a subclass can return it.
		/// </summary>
		private float GetCategoryWeight(EvaluationCategoryType evaluationCategoryType)
		{
			SushiDishEvaluationConfigurationData configData = Game.Configurations.Sushi.DishEvaluation.ConfigData;
			switch (evaluationCategoryType)
			{
				case EvaluationCategoryType.Mass:
					return configData.ScoreWeights.MassScoreWeight;
				case EvaluationCategoryType.Thermals:
					return configData.ScoreWeights.ThermalScoreWeight;
				case EvaluationCategoryType.MistakesInArt:
					return configData.ScoreWeights.MistakesScoreWeight;
				default:
					throw new System.ComponentModel.InvalidEnumArgumentException();
			}
		}

		protected abstract List<CategoryEvaluationData> GetCategoryEvaluationResults();
		protected abstract List<CategoryEvaluationData> GetCategoryEvaluationResults(SushiRecipe sushiRecipe);
	}
}
