/*
 * Passes a cake only when its stack has exactly the required size. A stack one larger or one
 * smaller fails, so with a required size of 3 only a stack of 3 passes.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Baking.GameplayFlow
{
    [System.Serializable]
    public class BakingMiniChallengeCakeStackRequirement : BakingMiniChallengeRequirement
    {
        [JsonProperty]
        private int requiredSizeOfStack;
        public int RequiredSizeOfStack => requiredSizeOfStack;

        public BakingMiniChallengeCakeStackRequirement()
        {

        }

        public BakingMiniChallengeCakeStackRequirement(int requiredSizeOfStack)
        {
            this.requiredSizeOfStack = requiredSizeOfStack;
        }

        public override string GetDebugDescription()
        {
            return $"Required stack size {requiredSizeOfStack}:";
        }

        public override bool CakeMeetRequirements(Cake cake)
        {
            return cake.StackingComponent.GetStackSize() == requiredSizeOfStack;
        }
    }
}
