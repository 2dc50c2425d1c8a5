/*
 * Completes when the daily broken-plate count is zero at a check; the OR with Completed keeps it
 * complete afterwards.
 */
using WI;
namespace CS.DailyQuests
{
    public class BreakablePlatesQuest : BaseDailyQuest
    {
        public override bool CheckIfCompleted()
        {
            Completed = Completed || PlayerStats.Me.dailyBrokenPlates == 0f;
            return base.CheckIfCompleted();
        }
    }
}
