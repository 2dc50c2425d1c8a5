/*
 * Completes when the day's cash values sum above zero; |= keeps it true once set.
 */
using WI;
namespace CS.DailyQuests
{
    using System.Linq;
    using UnityEngine;

    public class EarnSomeMoneyQuest : BaseDailyQuest
    {
        public override bool CheckIfCompleted()
        {
            Completed |= PlayerStats.Me.DailyCash.Sum(d => d.Value) > 0;
            return base.CheckIfCompleted();
        }
    }
}
