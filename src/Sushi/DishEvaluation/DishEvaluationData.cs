/*
 * Holds a dish's overall score, the id of its matched set and the evaluation of each element.
 * JsonProperty on the private setters lets Newtonsoft.Json fill it through the empty constructor.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Sushi.DishEvaluation
{
	[Serializable]
	public class DishEvaluationData
	{
		[JsonProperty]
		public float Score { get; private set; }
		[JsonProperty]
		public int MatchedSetId { get; private set; }
		[JsonProperty]
		public IReadOnlyList<DishElementEvaluationData> ElementEvaluationDataCollection { get; private set; }

		public DishEvaluationData() { }

		public DishEvaluationData(float score, int matchedSetId, IReadOnlyList<DishElementEvaluationData> elementEvaluationDataCollection)
		{
			Score = score;
			MatchedSetId = matchedSetId;
			ElementEvaluationDataCollection = elementEvaluationDataCollection;
		}
	}
}
