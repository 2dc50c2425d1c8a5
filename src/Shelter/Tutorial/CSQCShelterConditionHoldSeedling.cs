/*
 * Finishes while the player holds a seedling, optionally one with the configured id.
 */
using CS.Quests;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionHoldSeedling : CSQuestCondition
    {        
        [UnityEngine.SerializeField] private bool requireSeedlingId;
        [UnityEngine.SerializeField] private int requiredSeedlingId;
        
        public override bool Check()
        {
            bool result = false;

            var seedling = Player.Me.ActiveMovable as Shelter.Farm.Seedling;

            // With the id required, holding no seedling or a seedling with another id leaves the
            // result false; without it, any held seedling passes.
            if (requireSeedlingId)
            {
                if(seedling != null)
                    result = seedling.id == requiredSeedlingId;
            }
            else
            {
                result = seedling != null;
            }

            if (result)
                InvokeOnAnyQuestFinished();

            return result;
        }
    }
}
