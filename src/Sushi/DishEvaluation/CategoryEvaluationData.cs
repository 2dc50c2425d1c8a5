/*
 * Holds the outcome of scoring one evaluation category for a dish element: the penalty taken off
 * the base score, whether it counts as a critical error, and the requirement flags for the element
 * and for each product id. The private setters carry JsonProperty so that Newtonsoft.Json can fill
 * them through the empty constructor.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Sushi.DishEvaluation
{
	[Serializable]
	public class CategoryEvaluationData
	{
		[JsonProperty]
		public EvaluationCategoryType EvaluationCategory { get; private set; }
		[JsonProperty]
		public float PenaltyValue { get; private set; }
		[JsonProperty]
		public bool CriticalError { get; private set; }
		[JsonProperty]
		public RequirementsData ElementRequirementsData { get; private set; }
		[JsonProperty]
		public Dictionary<int, RequirementsData> ProductRequirementsData { get; private set; }

		public CategoryEvaluationData() { }

		public CategoryEvaluationData(EvaluationCategoryType evaluationCategory, float penaltyValue, bool criticalError, RequirementsData elementRequirementsData, Dictionary<int, RequirementsData> productRequirementsData)
		{
			EvaluationCategory = evaluationCategory;
			PenaltyValue = penaltyValue;
			CriticalError = criticalError;
			ElementRequirementsData = elementRequirementsData;
			ProductRequirementsData = productRequirementsData;
		}

		/// <summary>
		/// Used when a category has no per-product results; the empty dictionary keeps the scoring
		/// loops that iterate ProductRequirementsData from receiving null.
		/// </summary>
		public CategoryEvaluationData(EvaluationCategoryType evaluationCategory, float penaltyValue, bool criticalError, RequirementsData elementRequirementsData)
		{
			EvaluationCategory = evaluationCategory;
			PenaltyValue = penaltyValue;
			CriticalError = criticalError;
			ElementRequirementsData = elementRequirementsData;
			ProductRequirementsData = new Dictionary<int, RequirementsData>();
		}
	}
}
