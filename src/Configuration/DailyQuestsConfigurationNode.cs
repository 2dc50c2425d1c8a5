/*
 * Wraps one DailyQuestsPackDictionary in a ScriptableObject configuration asset that is edited in
 * the Inspector and read through a read-only getter.
 */
using CS.DailyQuests;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(menuName = "Configuration/Daily Quests Configuration Node", fileName = "DailyQuestsConfigurationNode.asset")]
    public class DailyQuestsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private DailyQuestsPackDictionary dailyQuestsDictionary = null;

        public DailyQuestsPackDictionary DailyQuestsDictionary => dailyQuestsDictionary;
    }
}
