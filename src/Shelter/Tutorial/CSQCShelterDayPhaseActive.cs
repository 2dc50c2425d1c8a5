/*
 * Quest condition that passes while the shelter's current day phase is one of the configured
 * phases.
 */
using System.Collections.Generic;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterDayPhaseActive : CSQuestCondition
    {
        [SerializeField] private List<ShelterDayPhase> availablePhases;

        public override bool Check()
        {
            var dayFlow = Game.CurrentShelterGameService?.ShelterDayFlowManager;
            // With no running shelter service or day-flow manager, the condition passes rather
            // than blocking the quest.
            if (dayFlow == null)
            {
                return true;
            }

            return availablePhases.Contains(dayFlow.CurrentPhase);
        }
    }
}
