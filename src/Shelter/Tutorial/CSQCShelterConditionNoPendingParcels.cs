/*
 * Passes only when the current shelter game has neither incoming nor pending parcels.
 */
using CS.Quests;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionNoPendingParcels : CSQuestCondition
    {

        public override bool Check()
        {
            return Game.CurrentShelterGameService.Parcels.IncomingParcels.Count == 0 && Game.CurrentShelterGameService.Parcels.PendingParcels.Count == 0;
        }
    }
}
