/*
 * Tracks one timed challenge that asks the player to finish a set number of distinct cakes, each
 * meeting every listed requirement. A scheduler calls TryActivateChallenge with the elapsed day
 * time, and once ActiveTime is reached the challenge subscribes to the baking service's cake
 * change events. From then on, every covering, decoration, stack or topping change re-checks the
 * changed cake. Passing cakes are remembered by global ID, and reaching the target count marks the
 * challenge completed and reports it to the service's mini challenge list. State lives in
 * JSON-marked fields so it can be saved and restored.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Baking.GameplayFlow
{
    [System.Serializable]
    public class BakingMiniChallenge
    {
        /// <summary>
        /// Day time in seconds from which the challenge may activate; it is compared against the
        /// value passed to TryActivateChallenge.
        /// </summary>
        [JsonProperty]
        public float ActiveTime;
        [JsonProperty]
        private bool activated;
        [JsonProperty]
        private bool completed;
        [JsonProperty]
        private int numberOfCakesToTest;
        /// <summary>
        /// Global IDs of cakes that already passed, so repeated change events on the same cake
        /// never count it twice.
        /// </summary>
        [JsonProperty]
        private List<int> cakesPassedMiniChallengeGlobalIDs = new List<int>();
        [JsonProperty]
        private List<BakingMiniChallengeRequirement> challengeRequirements;

        public bool Completed => completed;
        public IReadOnlyList<BakingMiniChallengeRequirement> ChallengeRequirements => challengeRequirements;

        public BakingMiniChallenge()
        {

        }

        public BakingMiniChallenge(int numberOfCakesToTest, List<BakingMiniChallengeRequirement> challengeRequirements)
        {
            this.numberOfCakesToTest = numberOfCakesToTest;
            this.challengeRequirements = challengeRequirements;
        }

        public void Initialize()
        {
            if(Game.Services.TryGetService(out BakingService bakingService))
            {
                bakingService.CakeEvents.CakeCoveringChanged += TryCompleteChallenge;
                bakingService.CakeEvents.CakeItemDecorationChanged += TryCompleteChallenge;
                bakingService.CakeEvents.CakeStackChanged += TryCompleteChallenge;
                bakingService.CakeEvents.CakeToppingChanged += TryCompleteChallenge;
            }
        }

        public void Deinitialize()
        {
            if (Game.Services.TryGetService(out BakingService bakingService))
            {
                bakingService.CakeEvents.CakeCoveringChanged -= TryCompleteChallenge;
                bakingService.CakeEvents.CakeItemDecorationChanged -= TryCompleteChallenge;
                bakingService.CakeEvents.CakeStackChanged -= TryCompleteChallenge;
                bakingService.CakeEvents.CakeToppingChanged -= TryCompleteChallenge;
            }
        }

        public void TryActivateChallenge(float totalSeconds)
        {
            // Activation happens once. With ActiveTime 120, a call with 119.5 does nothing and a
            // call with 120 activates. An already completed challenge is marked active but is not
            // subscribed.
            if(!activated && ActiveTime <= totalSeconds)
            {
                activated = true;
                
                if(!completed)
                {
                    Initialize();
                }
            }
        }

        public string GetDebugDescription()
        {
            string miniChallengeDescription = $"Required number of cakes: {numberOfCakesToTest}\nRequirements:\n";

            foreach (var requirement in ChallengeRequirements)
            {
                miniChallengeDescription += $"{requirement.GetDebugDescription()}\n";
            }

            return miniChallengeDescription;
        }

        private void TryCompleteChallenge(Cake cake)
        {
            if (!activated)
            {
                return;
            }

            if (cakesPassedMiniChallengeGlobalIDs.Contains(cake.GlobalId))
            {
                return;
            }

            // Every requirement must pass; the first failure exits without recording the cake.
            foreach (var challengeRequirement in challengeRequirements)
            {
                if (!challengeRequirement.CakeMeetRequirements(cake))
                {
                    return;
                }
            }

            cakesPassedMiniChallengeGlobalIDs.Add(cake.GlobalId);

            if (cakesPassedMiniChallengeGlobalIDs.Count >= numberOfCakesToTest)
            {
                completed = true;

                Game.Services.GetService<BakingService>().MiniChallenges.NotifyMiniChallengeCompleted(this);
            }
        }
    }
}
