/*
 * Builds topping requirements by drawing a count from the curve, capping it at the number of
 * available toppings, and keeping that many IDs from a shuffled copy of the inspector list. The
 * asset's own list is never reordered.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Baking.GameplayFlow
{
    [System.Serializable]
    public class BakingMiniChallengeCakeToppingRequirementDefinition : BakingMiniChallengeRequirementDefinition
    {
        [SerializeField]
        private List<int> availableToppings;

        public override string DisplayName => "Cake Topping Requirement";

        [SerializeField]
        private AnimationCurve toppingCountProbabilityCurve = AnimationCurve.EaseInOut(0f, 0, 1f, 1f);

        public override BakingMiniChallengeRequirement CreateRequirementInstance()
        {
            int toppingsCount = Mathf.CeilToInt(toppingCountProbabilityCurve.Evaluate(Random.Range(0f, 1f)));
            toppingsCount = Mathf.Min(toppingsCount, availableToppings.Count);
            
            List<int> pickedToppings = new List<int>(availableToppings);
            pickedToppings.Shuffle();

            // With 5 available toppings and a count of 2, three entries are removed from the end,
            // leaving the first two after the shuffle.
            int numberOfElementsToRemove = pickedToppings.Count - toppingsCount;

            for (int i = 0; i < numberOfElementsToRemove; i++)
            {
                pickedToppings.RemoveAt(pickedToppings.Count - 1);
            }

            return new BakingMiniChallengeCakeToppingRequirement(pickedToppings);
        }
    }
}
