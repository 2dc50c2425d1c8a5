/*
 * Always produces one portions requirement with two targets. Each is the portion definition's x or
 * y, multiplied by the stack size and by a factor for unequal stacked-cake sizes, then rounded.
 * The portion definition comes from the first shape hashtag found in earlier hashtag requirements,
 * otherwise from the configured default. The stack size comes from an earlier stack-size
 * requirement, otherwise from a random fallback. So the results differ depending on which steps
 * ran before this one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow.SpecialOrders
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "PortionCountRequirementGeneratorStep", menuName = "Baking/Special Orders/PortionCount Requirement Step")]
	public class PortionCountRequirementGeneratorStep : RequirementsGeneratorStep
	{
		[SerializeField] private int bakeBucksReward;
		[SerializeField] private List<Vector2Int> penaltyValuesByPortionCountExceed;
		[SerializeField] private float stackCakesSizeNotSameSizeMultiplier = 0.5f;

		[SerializeField] private Vector2Int stackSizeRandomFallback = new Vector2Int(1, 4);

		public override List<BakingSpecialOrderRequirement> CreateRequirementsInstances(List<BakingSpecialOrderRequirement> currentRequirements)
		{
			Vector2Int portionDefinition = GetPortionDefinitionByShapeRequirement(currentRequirements);
			float stackSizeCakeMultiplier = GetCakeStackSizeMultiplier(currentRequirements);
			float stackSizeCakesSizeMultiplier = GetStackCakesSizeMultiplier(currentRequirements);
			// Example: portion definition (4, 2), stack size 3 and unequal sizes at 0.5 give
			// 4*3*0.5 = 6 and 2*3*0.5 = 3. Mathf.RoundToInt rounds exact halves to the even
			// integer, so 2.5 becomes 2.
			var cakeStackSize = Mathf.RoundToInt(portionDefinition.x * stackSizeCakeMultiplier * stackSizeCakesSizeMultiplier);
			var cakeStackSizeReminder = Mathf.RoundToInt(portionDefinition.y * stackSizeCakeMultiplier * stackSizeCakesSizeMultiplier);
			var penaltyValues = new Dictionary<int, int>();
			// Each entry maps x as key to y as penalty value; Dictionary.Add throws on a repeated
			// key, so the configured list must not repeat an x.
			penaltyValuesByPortionCountExceed.ForEach(element => penaltyValues.Add(element.x, element.y));
			return new List<BakingSpecialOrderRequirement>() { new BakingSpecialOrderPortionsRequirement(penaltyValues, bakeBucksReward, cakeStackSize, cakeStackSizeReminder) };
		}

		private Vector2Int GetPortionDefinitionByShapeRequirement(List<BakingSpecialOrderRequirement> currentRequirements)
		{
			var hashtags = this.FindRequirements<BakingSpecialOrderHashtagsRequirement>(currentRequirements);
			foreach (var hashtag in hashtags)
			{
				if (TryGetShapePortionDefinition(hashtag.Hashtags, out Vector2Int portionDefinition))
				{
					return portionDefinition;
				}
			}

			return Game.Configurations.Baking.SpecialOrders.DefaultShapePortionDefinition;
		}

		private bool TryGetShapePortionDefinition(IReadOnlyList<string> allHashtags, out Vector2Int portionDefinition)
		{
			portionDefinition = Vector2Int.zero;
			foreach (var hashtag in allHashtags)
			{
				if (Game.Configurations.Baking.SpecialOrders.TryGetShapeHashtagPortionDefinition(hashtag, out portionDefinition))
				{
					return true;
				}
			}
			return false;
		}

		private float GetCakeStackSizeMultiplier(List<BakingSpecialOrderRequirement> currentRequirements)
		{
			var requirements = this.FindRequirements<BakingSpecialOrderStackSizeRequirement>(currentRequirements);
			if (requirements.Count > 0)
			{
				return requirements[0].RequiredStackSize;
			}

			// Random.Range with ints excludes the maximum, so the default (1, 4) yields 1, 2 or 3.
			return Random.Range(stackSizeRandomFallback.x, stackSizeRandomFallback.y);
		}

		private float GetStackCakesSizeMultiplier(List<BakingSpecialOrderRequirement> currentRequirements)
		{
			var requirements = this.FindRequirements<BakingSpecialOrderStackCakesSizeRequirement>(currentRequirements);
			// Only the first stack-cakes-size requirement is read; the multiplier applies when
			// same sizes are not required, otherwise the factor is 1.
			if (requirements.Count > 0 && !requirements[0].SameSizeOfStackCakes)
            {
				return stackCakesSizeNotSameSizeMultiplier;
			}

			return 1;
		}
	}
}
