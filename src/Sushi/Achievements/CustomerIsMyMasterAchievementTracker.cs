/*
 * Unlocks a platform achievement when a sushi day ends with at least five orders recorded for that
 * day and none of them expired or declined. Init hooks the day-ended event and Deinit removes the
 * same handler. The handler reads the current day's record from the data archive and uses it
 * without a null check, so the archive must already hold that record when the event fires.
 */
using System.Collections.Generic;
using BC.GamingPlatforms;
using UnityEngine;

namespace Sushi.Achievements
{
    public class CustomerIsMyMasterAchievementTracker : ISushiAchievementTracker
    {
        private const int MINIMUM_AMOUNT_OF_SERVED_DISHES = 5;
        private const string THE_CUSTOMER_IS_MY_MASTER_ACHIEVEMENT_KEY = "DLC_SUSHI_THE_CUSTOMER_IS_MY_MASTER";

        public void Init()
        {
            Game.CurrentSushiGameService.SushiDayFlow.DayEnded += SushiDayFlowOnDayEnded;
        }

        public void Deinit()
        {
            Game.CurrentSushiGameService.SushiDayFlow.DayEnded -= SushiDayFlowOnDayEnded;
        }

        private void SushiDayFlowOnDayEnded()
        {
            var dayData = Game.CurrentSushiGameService.DataArchive.GetDayData(Game.CurrentSushiGameService.SushiTime.CurrentDay);

            // The count check runs first, so days with fewer than five orders skip every per-order
            // state lookup.
            if (dayData.Dishes.OrderIds.Count >= MINIMUM_AMOUNT_OF_SERVED_DISHES && AllOrdersNotFailed(dayData.Dishes.OrderIds))
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement(THE_CUSTOMER_IS_MY_MASTER_ACHIEVEMENT_KEY);
            }
        }

        /// <summary>
        /// Ids whose state cannot be looked up are skipped rather than treated as failed, so an
        /// empty list or a list of unknown ids returns true.
        /// </summary>
        private bool AllOrdersNotFailed(IReadOnlyList<int> orderIds)
        {
            foreach (int orderUniqueId in orderIds)
            {
                if (Game.CurrentSushiGameService.Orders.TryGetOrderState(orderUniqueId, out var orderState))
                {
                    if (orderState == SushiOrderState.Expired || orderState == SushiOrderState.Declined)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
