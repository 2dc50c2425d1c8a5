/*
 * Quest definition asset. It holds a localized description key, base rewards, the class name that
 * the manager instantiates through Type.GetType, and parameter arrays that subclasses read by
 * index in Initialize.
 */
using UnityEngine;

namespace CS.DailyQuests
{
    [CreateAssetMenu(fileName = "DailyQuest", menuName = "CS/DailyQuest", order = 100)]
    public class DailyQuest : ScriptableObject
    {
        public string ID;
        public string DescriptionID;
        public DailyQuestReward Rewards;

        [HideInInspector]
        public string questType;
        [HideInInspector]
        public float[] FloatParams;
        [HideInInspector]
        public int[] IntParams;
        [HideInInspector]
        public string[] StringParams;
    }

    [System.Serializable]
    public class DailyQuestReward
    {
        public int Experience;
        public int Money;
    }
}
