/*
 * Abstract asset type that creates a runtime requirement and supplies a label, defaulting to a
 * base name.
 */
using UnityEngine;

namespace Baking.GameplayFlow
{
    public abstract class BakingMiniChallengeRequirementDefinition : ScriptableObject
    {
        public abstract BakingMiniChallengeRequirement CreateRequirementInstance();
        public virtual string DisplayName => "Base Requirement";
    }
}
