/*
 * Singleton panel that spawns one quest item per displayed daily quest under a content container,
 * links each quest to its item, and destroys them all on clear. The instance is either set by the
 * constructor or found in the scene when first asked for.
 */
using CS.Quests;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.DailyQuests
{
    public class DailyQuestsPanel : MonoBehaviour
    {
        private static DailyQuestsPanel me;
        public static DailyQuestsPanel Me
        {
            get
            {
                // Falls back to a scene search when nothing is recorded, or when the recorded
                // instance was destroyed, since Unity's null check treats destroyed objects as
                // null.
                if (me == null) me = FindObjectOfType<DailyQuestsPanel>();
                return DailyQuestsPanel.me;
            }
            set
            {
                DailyQuestsPanel.me = value;
            }
        }

        [SerializeField]
        QuestItem questPrefab;

        [SerializeField]
        RectTransform content;

        List<QuestItem> questItems = new List<QuestItem>();
        List<GameObject> separators = new List<GameObject>();

        public DailyQuestsPanel()
        {
            me = this;
        }

        public void Toggle(bool visible)
        {
            if (gameObject.activeSelf != visible)
                gameObject.SetActive(visible);
        }

        public void DisplayQuest(BaseDailyQuest quest)
        {
            if (!this.gameObject.activeSelf) Toggle(true);

            // The prefab must be a DQStandardQuestItem, or this cast throws InvalidCastException.
            DQStandardQuestItem instance = (DQStandardQuestItem)Instantiate(questPrefab, content);
            instance.Init(quest);

            quest.UIRepresentation = instance;
            questItems.Add(instance);
        }

        public void ClearPanel()
        {
            for (int i = 0; i < questItems.Count; i++)
            {
                Destroy(questItems[i].gameObject);
            }

            questItems.Clear();
        }
    }
}
