/*
 * Completes a quest step when the phone controller exists and no app is current. Apply only
 * reports the optional quest, and Check polls the state and finishes on success.
 */
using UnityEngine;

namespace CS.Quests
{
    public class CSQCPhoneInMainScreen : CSQuestCondition
    {
        [SerializeField] private bool createQuest;
        [SerializeField] private string questTextLocalizationKey;

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { questTextLocalizationKey }));
            }
        }

        public override bool Check()
        {
            if (Baking.GUI.PhoneUI.PhoneController.Me != null && Baking.GUI.PhoneUI.PhoneController.Me.CurrentApp == null)
            {
                FinishQuests();
                return true;
            }

            return false;
        }
    }
}
