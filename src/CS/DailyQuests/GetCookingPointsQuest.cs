/*
 * Completes when the day's cooking points reach a target read from the first float parameter of
 * the quest data.
 */
using UnityEngine;
using WI;

namespace CS.DailyQuests
{
    public class GetCookingPointsQuest : BaseDailyQuest
    {
        public float CookingPointsTogain;

        public override bool CheckIfCompleted()
        {
            Completed |= PlayerStats.Me.DailyCP >= CookingPointsTogain;
            return base.CheckIfCompleted();
        }

        public override string GetDescription()
        {
            // The base description is used as a format string with the target in {0}.
            return string.Format(base.GetDescription(), CookingPointsTogain);
        }

        public override void Initialize(DailyQuest dailyQuestData)
        {
            base.Initialize(dailyQuestData);
            CookingPointsTogain = dailyQuestData.FloatParams[0];
        }
    }
}
