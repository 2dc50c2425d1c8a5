/*
 * Passes when every configured plant rule is met by the shelter farm's pots. Each PlantsData entry
 * asks for at least Value pots in a given state, and can also require those pots to hold a
 * seedling with a given id. The first unmet entry fails the whole check, and an empty list passes.
 */
using System.Collections.Generic;
using System.Linq;
using CS.Quests;
using Shelter.Farm;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionCheckFarmPlantsStatus : CSQuestCondition
    {
        /// <summary>
        /// One rule, serialized so its count, state and seedling filter are set in the inspector.
        /// </summary>
        [System.Serializable]
        internal struct PlantsData
        {
            [SerializeField]
            private int value;

            [SerializeField]
            private bool requireSeedlingId;

            [SerializeField]
            private int requiredSeedlingId;

            [SerializeField]
            private PlantPot.PlantPotStates state;


            public int Value { get { return this.value; } }

            public bool RequireSeedlingId => requireSeedlingId;

            public int RequiredSeedlingId => requiredSeedlingId;
            public PlantPot.PlantPotStates State { get { return state; } }
        }

        [SerializeField]
        private List<PlantsData> plantsData = default;

        public override bool Check()
        {
            ShelterService shelterService = null;
            // Without the shelter service there are no pots to count, so the step stays
            // unfinished.
            if (!Game.Services.TryGetService(out shelterService))
                return false;

            foreach (var data in plantsData)
            {
                int matchingPots = 0;
                if (data.RequireSeedlingId)
                {
                    matchingPots = shelterService.Farm.PlantPots.Count(pot => pot.CurrentState == data.State && pot.Seedling != null && pot.Seedling.id == data.RequiredSeedlingId);
                }
                else
                {
                    matchingPots = shelterService.Farm.PlantPots.Count(pot => pot.CurrentState == data.State);
                }
                
                // Value is a minimum, not an exact count: with Value 2, three matching pots pass
                // and one fails.
                if (matchingPots < data.Value)
                    return false;
            }

            return true;
        }
    }
}
