/*
 * Passes a cake when some cake in its stack carries every required topping ID; extra toppings are
 * allowed and order does not matter. The ID list is stored for saving and is also exposed as a
 * mutable list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking.GameplayFlow
{
    [System.Serializable]
    public class BakingMiniChallengeCakeToppingRequirement : BakingMiniChallengeRequirement
    {
        [JsonProperty]
        private List<int> requiredToppings;
        public List<int> RequiredToppings => requiredToppings;

        public BakingMiniChallengeCakeToppingRequirement()
        {

        }

        public BakingMiniChallengeCakeToppingRequirement(List<int> requiredToppings)
        {
            this.requiredToppings = requiredToppings;
        }

        public override string GetDebugDescription()
        {
            string description = $"Required toppings:\n";

            foreach (var topping in requiredToppings)
            {
                description += $"{topping}\n";
            }

            return description;
        }

        /// <summary>
        /// Stops at the first stack cake that has all required toppings. An empty required list
        /// lets any cake in a non-empty stack pass.
        /// </summary>
        public override bool CakeMeetRequirements(Cake cake)
        {
            foreach (var cakeWithinStack in cake.StackingComponent.GetWholeStackCakes())
            {
                if (CakeHasToppings(cakeWithinStack))
                {
                    return true;
                }
            }
            
            return false;
        }

        private bool CakeHasToppings(Cake cake)
        {
            // Collects the cake's topping IDs once, so each required ID becomes a membership test.
            // With required [2, 5] and cake toppings [5, 1, 2], the check passes.
            List<int> cakeToppingIDs = new List<int>(cake.DecorationComponent.Topping.ToppingTypes.Select(topping => topping.ID));
            
            foreach (var requiredTopping in RequiredToppings)
            {
                if (!cakeToppingIDs.Contains(requiredTopping))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
