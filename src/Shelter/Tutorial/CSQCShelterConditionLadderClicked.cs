/*
 * Finishes once the player uses any teleport in the scene after Apply.
 */
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionLadderClicked : CSQuestCondition
    {
        private bool completed = false;

        private PlayerTeleport[] teleports;

        public override void Apply()
        {
            // Every teleport found gets Complete on its Teleporting event, and OnDisable removes
            // the handlers from this same array, so teleports created later are never watched.
            teleports = FindObjectsOfType<PlayerTeleport>();
            if (teleports != null)
            {
                foreach (var t in teleports)
                    t.Teleporting += Complete;
            }
            else
            {
                completed = true;
            }
        }

        private void Complete(Vector3 newPosition)
        {
            // The destination is ignored, and the flag stays set from then on.
            completed = true;
        }

        private void OnDisable()
        {
            if (teleports == null)
                return;

            foreach (var t in teleports)
                t.Teleporting -= Complete;
        }
        
        public override bool Check()
        {
            if (completed)
            {
                InvokeOnAnyQuestFinished();
            }

            return completed;
        }
    }
}
