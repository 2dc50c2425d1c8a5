/*
 * Passes a cake when any cake in its stack has a top or side covering whose definition's
 * UniqueName equals the stored name. A missing decoration component, covering or definition counts
 * as no match through the null-conditional chain instead of throwing.
 */
using Newtonsoft.Json;

namespace Baking.GameplayFlow
{
    [System.Serializable]
    public class BakingMiniChallengeCakeCustomCoveringRequirement : BakingMiniChallengeRequirement
    {
        [JsonProperty]
        private string cakeCoveringName;

        public BakingMiniChallengeCakeCustomCoveringRequirement()
        {

        }

        public BakingMiniChallengeCakeCustomCoveringRequirement(string cakeCoveringName)
        {
            this.cakeCoveringName = cakeCoveringName;
        }

        public override string GetDebugDescription()
        {
            return $"Required covering {cakeCoveringName}.";
        }

        /// <summary>
        /// Returns at the first matching cake in the stack, so a plain cake stacked on a covered
        /// one still passes; an empty stack gives false.
        /// </summary>
        public override bool CakeMeetRequirements(Cake cake)
        {
            foreach (var cakeWithinStack in cake.StackingComponent.GetWholeStackCakes())
            {
                if (CakeHasRequiredCovering(cakeWithinStack))
                {
                    return true;
                }
            }
            
            return false;
        }

        private bool CakeHasRequiredCovering(Cake cake)
        {
            return CoveringMeetsRequirements(cake.DecorationComponent?.TopCovering?.CakeCoveringDefinitionInstance)
                || CoveringMeetsRequirements(cake.DecorationComponent?.SideCovering?.CakeCoveringDefinitionInstance);
        }

        private bool CoveringMeetsRequirements(CakeCoveringDefinitionInstance definitionInstance)
        {
            // The comparison is exact, case-sensitive string equality.
            return definitionInstance != null && definitionInstance.UniqueName == cakeCoveringName;
        }
    }
}
