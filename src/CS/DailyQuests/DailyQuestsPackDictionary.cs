/*
 * Makes a fame-level-to-quests dictionary serializable by Unity, keeping the pack list as the
 * stored form and rebuilding the dictionary from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CS.DailyQuests
{
    [System.Serializable]
    public class DailyQuestsPackDictionary : Dictionary<int, List<DailyQuest>>, ISerializationCallbackReceiver
    {
        public List<DailyQuestsPack> DailyQuestsPerFameLevel;

        public void OnAfterDeserialize()
        {
            // Rebuilds when the list is missing or its count no longer matches the dictionary's.
            if (DailyQuestsPerFameLevel == null || DailyQuestsPerFameLevel.Count != this.Count)
            {
                OnBeforeSerialize();
            }
        }

        public void OnBeforeSerialize()
        {
            this.Clear();
            if (DailyQuestsPerFameLevel == null) DailyQuestsPerFameLevel = new List<DailyQuestsPack>();
            for (int i = 0; i < DailyQuestsPerFameLevel.Count; i++)
            {
                // Packs that repeat a fame level are skipped, so the first one wins.
                if (!this.ContainsKey(DailyQuestsPerFameLevel[i].FameLevel))
                    this.Add(DailyQuestsPerFameLevel[i].FameLevel, DailyQuestsPerFameLevel[i].DailyQuests);
            }
        }
    }
}
