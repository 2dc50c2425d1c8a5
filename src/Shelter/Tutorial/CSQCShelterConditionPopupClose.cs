/*
 * Passes while no tutorial popup is shown, and also when there is no tutorial controller.
 */
using CS;
using CS.Quests;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionPopupClose : CSQuestCondition
    {
        public override bool Check()
        {
            if (ShelterTutorialController.Me == null)
                return true;

            return !ShelterTutorialController.Me.PopupActive;
        }
    }
}
