/*
 * Adds money earned as profit to a platform stat counter, following whichever PlayerStats instance
 * is current. Init hooks the static instance-changed event and the current instance's cash event.
 * When the instance changes, the handler moves the cash subscription from the old object to the
 * new one, so only one instance is observed at a time. Deinit undoes both subscriptions.
 */
using BC.GamingPlatforms;
using UnityEngine;
using WI;

namespace Sushi.Achievements
{
    public class MoneyAchievementTracker : ISushiAchievementTracker
    {
        private const string MONEY_FROM_FOOD_ACHIEVEMENT_COUNTER = "DLC_SUSHI_MONEY_FROM_FOOD_COUNTER";

        /// <summary>
        /// This is the instance whose cash event is currently hooked, kept so the handler can later
        /// be removed from that same object.
        /// </summary>
        private PlayerStats observedPlayerStats;

        public void Init()
        {
            PlayerStats.InstanceChanged += PlayerStatsOnInstanceChanged;

            observedPlayerStats = PlayerStats.Me;
            observedPlayerStats.OnCashChanged += PlayerStatsOnCashChanged;
        }

        public void Deinit()
        {
            PlayerStats.InstanceChanged -= PlayerStatsOnInstanceChanged;

            observedPlayerStats.OnCashChanged -= PlayerStatsOnCashChanged;
        }

        private void PlayerStatsOnInstanceChanged()
        {
            if (observedPlayerStats != null)
            {
                observedPlayerStats.OnCashChanged -= PlayerStatsOnCashChanged;
            }

            observedPlayerStats = PlayerStats.Me;
            observedPlayerStats.OnCashChanged += PlayerStatsOnCashChanged;
        }

        private void PlayerStatsOnCashChanged(float moneyDelta, PlayerStats.CashType cashType)
        {
            if (cashType == PlayerStats.CashType.PROFIT)
            {
                // The int cast truncates toward zero, so a delta of 12.9 adds 12.
                GamingPlatformManager.StatsAchievements.IncrementStatForAchievements(MONEY_FROM_FOOD_ACHIEVEMENT_COUNTER, (int) moneyDelta);
            }
        }
    }
}
