/*
 * Adds a requirement on whether stacked cakes must be the same size. This happens only when an
 * earlier step produced a stack size requirement above 1, so this step must run after that one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow.SpecialOrders
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "StackCakesSizeRequirementsGeneratorStep", menuName = "Baking/Special Orders/Stack Cakes Size Requirements Step")]
    public class StackCakesSizeRequirementsGeneratorStep : RequirementsGeneratorStep
    {
        [SerializeField] private float stackCakesSameSizeProbability;

        [SerializeField] private int bakeBucksReward;
        [SerializeField] private int penaltyValue;

        public override List<BakingSpecialOrderRequirement> CreateRequirementsInstances(List<BakingSpecialOrderRequirement> currentRequirements)
        {
            BakingSpecialOrderStackSizeRequirement stackSizeRequirement = currentRequirements.Find(element => element is BakingSpecialOrderStackSizeRequirement) as BakingSpecialOrderStackSizeRequirement;
            // No stack requirement, or a stack of a single cake, yields an empty list.
            if (stackSizeRequirement == null || stackSizeRequirement.RequiredStackSize == 1)
            {
                return new List<BakingSpecialOrderRequirement>();
            }

            // With stackCakesSameSizeProbability 0.7, a draw of 0.5 requires same-size cakes and a
            // draw of 0.9 does not.
            bool stackCakesSameSize = GetRandom01() <= stackCakesSameSizeProbability;
            return new List<BakingSpecialOrderRequirement>
            {
                new BakingSpecialOrderStackCakesSizeRequirement(penaltyValue, bakeBucksReward, stackCakesSameSize)
            };
        }
    }
}
