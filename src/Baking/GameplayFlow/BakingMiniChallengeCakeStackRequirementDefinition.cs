/*
 * Creates stack requirements with a random target size. A uniform value from 0 to 1 is mapped
 * through the inspector curve and rounded up, so a curve value of 2.1 gives a size of 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow
{
    [System.Serializable]
    public class BakingMiniChallengeCakeStackRequirementDefinition : BakingMiniChallengeRequirementDefinition
    {
        public override string DisplayName => "Cake Stack Requirement";

        [SerializeField]
        private AnimationCurve stackSizeProbabilityCurve = AnimationCurve.EaseInOut(0f, 0, 1f, 1f);

        public override BakingMiniChallengeRequirement CreateRequirementInstance()
        {
            return new BakingMiniChallengeCakeStackRequirement(Mathf.CeilToInt(stackSizeProbabilityCurve.Evaluate(Random.Range(0f, 1f))));
        }
    }
}
