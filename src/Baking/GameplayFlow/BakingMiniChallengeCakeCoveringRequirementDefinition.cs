/*
 * Editor asset that holds a covering name chosen in the inspector and, when a challenge is
 * created, turns it into a covering requirement carrying that name.
 */
using UnityEngine;

namespace Baking.GameplayFlow
{
    [System.Serializable]
    public class BakingMiniChallengeCakeCoveringRequirementDefinition : BakingMiniChallengeRequirementDefinition
    {
        [SerializeField]
        [CakeCoveringName]
        private string requiredCoveringName;

        public override string DisplayName => "Cake Covering Requirement";

        public override BakingMiniChallengeRequirement CreateRequirementInstance()
        {
            return new BakingMiniChallengeCakeCustomCoveringRequirement(requiredCoveringName);
        }
    }
}
