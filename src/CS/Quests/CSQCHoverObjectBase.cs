/*
 * Finishes a quest step when the kitchen input's hovered clickable passes IsObjectCorrect. Unlike
 * the hold conditions it subscribes to nothing; progress is polled through Check, which calls
 * FinishQuests on every true result.
 */
using UnityEngine;

namespace CS.Quests
{
    public class CSQCHoverObjectBase : CSQuestCondition
    {
        [SerializeField] private bool createQuest;
        [SerializeField] private string textLocalizationKey;
        [SerializeField] private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
            }
        }

        public override bool Check()
        {
            if (IsObjectCorrect(Game.KitchenServices.KitchenInput.hoveredClickable)) 
            {
                FinishQuests();
                return true;
            }

            return false;
        }

        protected virtual bool IsObjectCorrect(Clickable clickable)
        {
            // The base accepts any hovered clickable, null included, so subclasses narrow it.
            return true;
        }
    }
}
