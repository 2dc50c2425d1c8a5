/*
 * Binds a daily quest to a list item and, at the end of the frame, shows that quest's description.
 */
using CS.Quests;
using UnityEngine;
using UnityEngine.UI;

namespace CS.DailyQuests
{
    public class DQStandardQuestItem : QuestItem
    {
        public BaseDailyQuest QuestData { get; private set; }

        public void Init(BaseDailyQuest quest)
        {
            this.QuestData = quest;
            Game.Coroutines.StartWaitForEndOfFrame(() =>
            {
                this.ReloadDescription();
            });
        }

        /// <summary>
        /// Ignores lang and takes the text from QuestData, so Init must have set it first.
        /// </summary>
        protected override void ReloadDescription(string lang = "English")
        {
            string text = QuestData.GetDescription();
            base.ReloadDescription(text);
        }
    }
}
