/*
 * Passes when the configured faction's quest with the configured id is completed; a missing
 * faction or quest gives false.
 */
using System.Linq;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionQuestEnded : CSQuestCondition
    {
        [SerializeField]
        private int factionId = 0;

        [SerializeField]
        private int questId = 0;

        public override bool Check()
        {
            var faction = Game.CurrentShelterGameService.FactionsService.GetFaction(factionId);
            if (faction != null)
            {
                // Only the first quest with a matching id is considered.
                var quest = faction.SortedQuests.FirstOrDefault(q => q.Id == questId);
                if (quest != null)
                    return quest.State == FactionQuestState.Completed;
            }

            return false;
        }
    }
}
