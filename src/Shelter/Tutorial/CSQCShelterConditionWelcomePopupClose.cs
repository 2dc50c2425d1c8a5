/*
 * Quest condition that is satisfied whenever the shelter GUI's welcome popup is not active.
 */
using CS.Quests;
using Shelter.GUI;
using LanleTix;

namespace Shelter.Tutorial {

    public class CSQCShelterConditionWelcomePopupClose : CSQuestCondition 
    {
        public override bool Check() {
            return !TemporalSingleton<GUIShelter>.Me.WelcomePopup.IsActive;
        }
    }
}
