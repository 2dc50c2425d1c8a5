/*
 * Reports true while DailyFame is above 20; the result is not stored in Completed.
 */
using WI;
namespace CS.DailyQuests
{
    public class DailyQuestTwo : BaseDailyQuest
    {
        public override bool CheckIfCompleted()
        {
            return PlayerStats.Me.DailyFame > 20f;
        }
    }
}
