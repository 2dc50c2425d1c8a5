/*
 * Completes when the daily broken-bottle count is zero at a check; the OR with Completed keeps it
 * complete afterwards.
 */
using WI;
namespace CS.DailyQuests
{
    public class BreakableBottlesQuest : BaseDailyQuest
    {
        public override bool CheckIfCompleted()
        {
            Completed = Completed || PlayerStats.Me.dailyBrokenBottles == 0f;
            return base.CheckIfCompleted();
        }
    }
}
