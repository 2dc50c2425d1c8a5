/*
 * Adds a stack size requirement with the chance set by stackSizeRequirementProbability. The size
 * comes from stackSizeProbabilityCurve, and the reward and penalty come from configuration.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow.SpecialOrders
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "StackRequirementsGeneratorStep", menuName = "Baking/Special Orders/Stack Requirements Step")]
    public class StackRequirementsGeneratorStep : RequirementsGeneratorStep
    {
        [SerializeField] private float stackSizeRequirementProbability;

        [SerializeField] private int bakeBucksReward;
        [SerializeField] private int penaltyValue;

        [SerializeField] private AnimationCurve stackSizeProbabilityCurve;

        public override List<BakingSpecialOrderRequirement> CreateRequirementsInstances(List<BakingSpecialOrderRequirement> currentRequirements)
        {
            // A draw at or above the probability yields nothing. At 0 no requirement is ever made;
            // at 0.8, a draw of 0.5 makes one.
            if (GetRandom01() >= stackSizeRequirementProbability)
            {
                return new List<BakingSpecialOrderRequirement>();
            }

            // The curve value is rounded up, so a value of 2.1 gives a stack of 3.
            int stackSize = SampleProbabilityCurve(stackSizeProbabilityCurve, int.MaxValue);
            return new List<BakingSpecialOrderRequirement>
            {
                new BakingSpecialOrderStackSizeRequirement(penaltyValue, bakeBucksReward, stackSize)
            };
        }
    }
}
