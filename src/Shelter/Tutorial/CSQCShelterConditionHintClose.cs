/*
 * Passes while no tutorial hint is shown, and also when there is no tutorial controller.
 */
using CS;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionHintClose : CSQuestCondition
    {
        public override bool Check()
        {
            if (ShelterTutorialController.Me == null)
                return true;

            return !ShelterTutorialController.Me.HintActive;
        }
    }
}
