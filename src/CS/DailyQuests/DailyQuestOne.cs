/*
 * Completes, and stays complete, once DailyFame exceeds the first float parameter. Initialize
 * needs at least two FloatParams entries and one StringParams entry.
 */
using WI;
namespace CS.DailyQuests
{
    public class DailyQuestOne : BaseDailyQuest
    {
        public float floatParam1;
        string stringParam1;
        public float floatParam2;

        public override bool CheckIfCompleted()
        {
            Completed = Completed || PlayerStats.Me.DailyFame > floatParam1;
            return base.CheckIfCompleted();
        }

        public override void Initialize(DailyQuest dailyQuestData)
        {
            base.Initialize(dailyQuestData);
            floatParam1 = dailyQuestData.FloatParams[0];
            stringParam1 = dailyQuestData.StringParams[0];
            floatParam2 = dailyQuestData.FloatParams[1];
        }

        public override string GetDescription()
        {
            // The first float and string fill {0} and {1} in the scaled description; an empty base
            // description stays empty.
            return string.Format(base.GetDescription(), floatParam1, stringParam1);
        }
    }
}
