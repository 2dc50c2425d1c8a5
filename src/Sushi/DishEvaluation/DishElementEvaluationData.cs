/*
 * Holds the final score of one dish element, its merged element-level and per-product requirement
 * flags and, when scoring used a recipe, that recipe's id. The constructor without a recipe id
 * sets MatchedRecipeId to -1 and HasMatchedRecipe to false, while the other sets HasMatchedRecipe
 * to true. The properties carry JsonProperty so that Newtonsoft.Json can fill them through the
 * empty constructor.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Sushi.DishEvaluation
{
	[Serializable]
	public class DishElementEvaluationData
	{
		[JsonProperty]
		public float FinalScore { get; private set; }
		[JsonProperty]
		public DishElement DishElement { get; private set; }
		[JsonProperty]
		public int MatchedRecipeId { get; private set; }
		[JsonProperty]
		public bool HasMatchedRecipe { get; private set; }
		[JsonProperty]
		public RequirementsData ElementRequirements { get; private set; }
		[JsonProperty]
		public IReadOnlyDictionary<int, RequirementsData> ProductRequirements { get; private set; }

		public DishElementEvaluationData() { }

		public DishElementEvaluationData(DishElement dishElement, RequirementsData elementRequirements, IReadOnlyDictionary<int, RequirementsData> productRequirements, float finalScore)
		{
			DishElement = dishElement;
			ElementRequirements = elementRequirements;
			ProductRequirements = productRequirements;
			FinalScore = finalScore;
			MatchedRecipeId = -1;
			HasMatchedRecipe = false;
		}

		public DishElementEvaluationData(DishElement dishElement, int matchedRecipeId, RequirementsData elementRequirements, IReadOnlyDictionary<int, RequirementsData> productRequirements, float finalScore)
		{
			DishElement = dishElement;
			MatchedRecipeId = matchedRecipeId;
			ElementRequirements = elementRequirements;
			ProductRequirements = productRequirements;
			FinalScore = finalScore;
			HasMatchedRecipe = true;
		}
	}
}
