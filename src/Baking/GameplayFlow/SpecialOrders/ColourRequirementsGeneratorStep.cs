/*
 * Generator step that, with probability colorRequirementProbability, adds one colour-count
 * requirement and otherwise adds nothing. The count is sampled from a configured curve. When a
 * stack-size requirement is already among currentRequirements, the count is capped at twice its
 * size.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow.SpecialOrders
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "ColourRequirementsGeneratorStep", menuName = "Baking/Special Orders/Colour Requirements Step")]
	public class ColourRequirementsGeneratorStep : RequirementsGeneratorStep
	{
		[SerializeField] private float colorRequirementProbability;
		[SerializeField] private int bakeBucksReward;
		[SerializeField] private int penaltyValue;
		[SerializeField] private AnimationCurve colourCountProbabilityCurve;

		public override List<BakingSpecialOrderRequirement> CreateRequirementsInstances(List<BakingSpecialOrderRequirement> currentRequirements)
		{
			if (GetRandom01() >= colorRequirementProbability)
			{
				return new List<BakingSpecialOrderRequirement>();
			}

			var maxCount = int.MaxValue;
			var stackRequirement = this.FindRequirement<BakingSpecialOrderStackSizeRequirement>(currentRequirements);
			if (stackRequirement != null)
			{
				// The colour requirement only counts the top and side coverings of each cake, so a
				// stack can show at most two per cake. Example: a stack of 3 allows at most 6.
				maxCount = stackRequirement.RequiredStackSize * 2;
			}

			var colorsCount = SampleProbabilityCurve(colourCountProbabilityCurve, maxCount);
			return new List<BakingSpecialOrderRequirement>() {new BakingSpecialOrderColourRequirement(penaltyValue, bakeBucksReward, colorsCount) };
		}
	}
}
