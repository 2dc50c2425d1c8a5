/*
 * Chooses one of two child generator steps at random and returns only that step's requirements,
 * passing currentRequirements on unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow.SpecialOrders
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "RequirementsBranchGeneratorStep", menuName = "Baking/Special Orders/Special/Requirements Branch Step")]
    public class RequirementsBranchGeneratorStep : RequirementsGeneratorStep
    {
        [Range(0.0f, 1.0f)] [SerializeField] private float leftBranchProbability = 0.5f;
        [SerializeField] private RequirementsGeneratorStep leftBranchStep;
        [SerializeField] private RequirementsGeneratorStep rightBranchStep;

        public override List<BakingSpecialOrderRequirement> CreateRequirementsInstances(List<BakingSpecialOrderRequirement> currentRequirements)
        {
            // The draw lies in 0..1 inclusive. With leftBranchProbability 0.3, a draw of 0.25
            // takes the left step and a draw of 0.6 takes the right; at 1 the left step is always
            // chosen.
            if (GetRandom01() <= leftBranchProbability)
            {
                return leftBranchStep.CreateRequirementsInstances(currentRequirements);
            }
            else
            {
                return rightBranchStep.CreateRequirementsInstances(currentRequirements);
            }
        }
    }
}
