/*
 * Completes once daily fame is above zero and stays completed afterwards.
 */
using WI;
namespace CS.DailyQuests
{
    using UnityEngine;

    public class GetSomeFameQuest : BaseDailyQuest
    {
        public override bool CheckIfCompleted()
        {
            Completed |= PlayerStats.Me.DailyFame > 0;
            return base.CheckIfCompleted();
        }
    }
}
