/*
 * Turns pizza game events into platform achievement progress: served orders, rerolled orders and
 * quests, completed quests and finished work days. Initialize subscribes its handlers to the
 * owning service's managers and the day flow, and Deinitialize removes them. Those handlers bump
 * counter stats, set bits in quest mask stats, or unlock achievements directly. They also read the
 * order summary history for streak checks. Most handlers end by starting a delayed check that
 * unlocks the platinum achievement once every other pizza achievement is awarded.
 */
using BC.GamingPlatforms;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanleTix;

namespace Pizza
{
    using static GamingPlatformSettings;

    public class PizzaAchievementsManager
    {
        private const string ACHIEVEMENT_MASK_PREFIX = "MASK_";
        private const string QUEST_BRANCH_PREFIX = "PIZZA_QUESTS";
        private const string PIZZA_ACHIEVEMENTS_PREFIX = "PIZZA_";
        private const string ACHIEVEMENT_STAT_SUFFIX = "_COUNTER";
        private const string CHALLENGE_QUESTS_PREFIX = "PIZZA_QUESTS_CHALLENGE";
        private const string PLATINUM_ACHIEVEMENT_ID = "PIZZA_AMELINIUM";
        private const float PLATINUM_UNLOCK_DELAY = 2.3f;

        /// <summary>
        /// Maps a product category to the achievement it unlocks, loaded from configuration in
        /// Initialize.
        /// </summary>
        private Dictionary<string, string> productCategoriesThatHaveAchievements = new Dictionary<string, string>();

        public void Deinitialize(PizzaService owner)
        {
            owner.OrdersManager.OrderRerolled -= ProgressRerollOrdersAchievement;
            owner.QuestsManager.QuestRerolled -= ProgressRerollQuestsAchievement;
            owner.OrdersSummaryManager.OnCollectOrder -= ProgressServePizzaAchievements;
            owner.QuestsManager.QuestCompleted -= ProgressQuestsAchievements;

            // The day-end handler is only attached or removed if the day flow exists at that
            // moment.
            if (Game.CurrentPizzaGameService.PizzaDayFlow != null)
            {
                Game.CurrentPizzaGameService.PizzaDayFlow.DayEnded -= ProgressDaysOfWorkAchievement;
            }

            productCategoriesThatHaveAchievements = null;
        }

        public void Initialize(PizzaService owner)
        {
            owner.OrdersSummaryManager.OnCollectOrder += ProgressServePizzaAchievements;
            owner.OrdersManager.OrderRerolled += ProgressRerollOrdersAchievement;
            owner.QuestsManager.QuestRerolled += ProgressRerollQuestsAchievement;
            owner.QuestsManager.QuestCompleted += ProgressQuestsAchievements;

            if (Game.CurrentPizzaGameService.PizzaDayFlow != null)
            {
                Game.CurrentPizzaGameService.PizzaDayFlow.DayEnded += ProgressDaysOfWorkAchievement;
            }

            productCategoriesThatHaveAchievements =
                Game.Configurations?.Pizza?.AchievementsConfiguration?.GetProductCategoriesAchievements() ?? new Dictionary<string, string>();
        }

        public void ProgressQuestsAchievements(PizzaQuest pizzaQuest)
        {
            // Challenge handling runs before normal quest handling, and the platinum check is
            // scheduled last so it can see this quest's unlocks.
            ProgressChallengeQuestsAchievements(pizzaQuest);
            ProgressNormalQuestsAchievements(pizzaQuest);

            PerformAllAchievementsDoneCheck();
        }

        /// <summary>
        /// Collects the ids of the non-challenge quests in one category into a bit mask; an empty
        /// category gives an empty array.
        /// </summary>
        private int[] GetQuestCategoryBitMask(PizzaQuestCategory pizzaQuestCategory)
        {
            var quests = Game.Configurations.Pizza.Quests.AllQuests.Where((questData) => (questData.Category == pizzaQuestCategory) && !questData.Challenge);
            if (quests.Count() > 0)
                return LanleTix.Utils.GetBitMask(quests.Select((questdata) => questdata.Id));
            return new int[0];
        }

        private void UpdateAchievementMaskStat(string achievementName, int index, int[] data)
        {
            // Marks the bit at index in the stat named "MASK_" plus the achievement name. The full
            // mask of required ids is passed with the achievement name.
            GamingPlatformUtils.UpdateBitStat(GamingPlatformManager.StatsAchievements, ACHIEVEMENT_MASK_PREFIX + achievementName, true, index, new KeyValuePair<string, int[]>(achievementName, data));
        }

        private void PerformAllAchievementsDoneCheck()
        {
            // Each call starts its own coroutine, so several events in a row schedule several
            // delayed checks.
            Game.Coroutines.StartCoroutine(CheckAllAchievementsCoroutine());
        }

        private IEnumerator CheckAllAchievementsCoroutine()
        {
            // Real-time wait, so the delay runs even while game time is paused or scaled.
            yield return new UnityEngine.WaitForSecondsRealtime(PLATINUM_UNLOCK_DELAY);

            // Takes every achievement entry whose game key contains "PIZZA_".
            IEnumerable<GameToStoreTranslation> achievements = GamingPlatformManager.Settings.GetEntries(GPSettingsType.Achievements).Where((a) => a.gameKey.Contains(PIZZA_ACHIEVEMENTS_PREFIX));
            List<GameToStoreTranslation> listOfAchievements = achievements.ToList();
            int n = 0;
            foreach (GameToStoreTranslation achievement in listOfAchievements)
            {
                if (GamingPlatformManager.StatsAchievements.IsAchievementUnlocked(achievement.gameKey, out bool awarded) && awarded)
                {
                    ++n;
                }
            }

            // Needs exactly one pizza achievement still missing. With 20 entries and 19 awarded, n
            // + 1 equals 20 and the platinum is considered. The unlock also needs the platinum to
            // be in the list and reported not yet awarded.
            if (listOfAchievements.Count > 0 && listOfAchievements.Count == (n + 1))
            {
                if (listOfAchievements.Any(a => a.gameKey == PLATINUM_ACHIEVEMENT_ID) && GamingPlatformManager.StatsAchievements.IsAchievementUnlocked(PLATINUM_ACHIEVEMENT_ID, out bool platinumAwarded) && !platinumAwarded)
                {
                    GamingPlatformManager.StatsAchievements.UnlockAchievement(PLATINUM_ACHIEVEMENT_ID);
                }
            }
        }

        private void ProgressNormalQuestsAchievements(PizzaQuest pizzaQuest)
        {
            if (pizzaQuest.Category != PizzaQuestCategory.Invalid)
            {
                // A category value X gives the branch name "PIZZA_QUESTS_X", uppercased before it
                // is used as the stat key.
                string achievementBranch = QUEST_BRANCH_PREFIX + "_" + pizzaQuest.Category;
                achievementBranch = achievementBranch.ToUpper();
                // The mask for this branch comes from non-challenge quests only.
                UpdateAchievementMaskStat(achievementBranch, pizzaQuest.Id, GetQuestCategoryBitMask(pizzaQuest.Category));

                if (!pizzaQuest.Challenge)
                {
                    // The "all quests" mask covers every non-challenge quest with a valid
                    // category. Only non-challenge completions set a bit in it.
                    var allSpecificQuests = Game.Configurations.Pizza.Quests.AllQuests.Where((data) => data.Challenge == false && data.Category != PizzaQuestCategory.Invalid);
                    UpdateAchievementMaskStat("PIZZA_QUESTS_ALL", pizzaQuest.Id, Utils.GetBitMask(allSpecificQuests.Select((data) => data.Id)));
                }
            }
        }

        private void CheckAllChallengeQuestsDone(int questID)
        {
            var allChallengeQuests = Game.Configurations.Pizza.Quests.AllQuests.Where((questData) => questData.Challenge);
            // The stat is not touched when no challenge quests are configured.
            if (allChallengeQuests.Count() > 0)
                UpdateAchievementMaskStat("PIZZA_CHALLENGE_QUESTS_ALL", questID, Utils.GetBitMask(allChallengeQuests.Select((data) => data.Id)));
        }

        private void ProgressChallengeQuestsAchievements(PizzaQuest pizzaQuest)
        {
            if (pizzaQuest.Challenge)
            {
                // Challenge quests unlock an achievement directly, named from the category with no
                // uppercasing, unlike the normal quest branch.
                GamingPlatformManager.StatsAchievements.UnlockAchievement($"{CHALLENGE_QUESTS_PREFIX}_{pizzaQuest.Category}");
                CheckAllChallengeQuestsDone(pizzaQuest.Id);
            }
        }

        private void ProgressDaysOfWorkAchievement()
        {
            ProgressAchievement("PIZZA_WORKED_DAYS");
            PerformAllAchievementsDoneCheck();
        }

        private void ProgressServePizzaAchievements(PizzaOrder pizzaOrder, OrderSummaryData summaryData, PizzaBase pizzaBase)
        {
            ProgressAchievement("PIZZA_SERVED_PIZZAS");

            if (summaryData.IsPerfect())
            {
                ProgressAchievement("PIZZA_PERFECT_ORDERS");
            }

            if (summaryData.AllComponentsFailed())
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("PIZZA_FAILED_ORDER");
            }

            CheckConsecutiveOrdersAchievements();

            // Uses a threshold of 4 gold stars when no configured value is found; a summary with
            // five cells, four of them Gold, passes.
            float numberOfGoldStars = summaryData.GetNumberOfGoldStars();
            if (numberOfGoldStars >= (Game.Configurations?.Pizza?.AchievementsConfiguration?.PizzaAchievementConstants?.OrdersMinGoldStarsToCompleteQuest ?? 4))
            {
                // Order-type and product-category unlocks only count for orders with enough gold
                // stars.
                CheckOrdersTypesAchievements(pizzaOrder.OrderId);
                CheckOrderProductCategoriesAchievements(pizzaOrder.Ingredients, pizzaBase);
            }

            PerformAllAchievementsDoneCheck();
        }

        private void CheckOrdersTypesAchievements(int orderID)
        {
            string achievementKey = string.Empty;
            bool isValidOrderID = Game.Configurations?.Pizza?.AchievementsConfiguration?.TryGetOrderAchievement(orderID, out achievementKey) ?? false;
            if (isValidOrderID && !string.IsNullOrEmpty(achievementKey))
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement(achievementKey);
            }
        }

        private void CheckOrderProductCategoriesAchievements(IReadOnlyCollection<int> inputProductIDs, PizzaBase pizzaBase)
        {
            foreach (int productID in inputProductIDs)
            {
                // An ordered product counts only if a product with that id is actually attached to
                // the pizza.
                bool isProductAttached = pizzaBase.PizzaIngredientsComponent.AttachedProducts.Any(prod => prod.ProductID == productID);
                if (isProductAttached)
                {
                    // get product categories and check if match any achievement criteria
                    foreach (var category in Game.Configurations.Common.Products.GetProductCategories(productID, GameManager.Me.CurrentContentIDs))
                    {
                        // check if the category match any achievement
                        if (productCategoriesThatHaveAchievements.ContainsKey(category))
                        {
                            // unlock the achievement
                            GamingPlatformManager.StatsAchievements.UnlockAchievement(productCategoriesThatHaveAchievements[category]);
                        }
                    }
                }
            }
        }

        private void Check4ConsecutivePerfectOrders(OrdersSummaryManager ordersSummaryManager)
        {
            if (ordersSummaryManager == null)
            {
                return;
            }

            // Relies on the summary manager having already added the current order to history
            // before raising the serve event.
            var consecutivePerfectOrdersToFinishAchievement = 4;

            var lastOrders = ordersSummaryManager.GetHistory(consecutivePerfectOrdersToFinishAchievement);
            if (lastOrders.Count < consecutivePerfectOrdersToFinishAchievement)
            {
                return;
            }

            // Any imperfect order among the last four breaks the streak, so the achievement needs
            // four Gold pizzas in a row.
            var containsNotPerfect = lastOrders.Any(orderData => !orderData.IsPerfect());
            if (containsNotPerfect)
            {
                return;
            }

            GamingPlatformManager.StatsAchievements.UnlockAchievement("PIZZA_PERFECT_ORDER_STREAK");
        }

        private void CheckConsecutiveOrdersAchievements()
        {
            if (Game.Services.TryGetService<PizzaService>(out var pizzaService))
            {
                Check4ConsecutivePerfectOrders(pizzaService.OrdersSummaryManager);

                // The ten-in-a-day check is skipped in sandbox play.
                if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
                    Check10PizzasInOneDay(pizzaService.OrdersSummaryManager);
            }
        }

        private void Check10PizzasInOneDay(OrdersSummaryManager ordersSummaryManager)
        {
            if (ordersSummaryManager == null)
            {
                return;
            }

            var consecutivePizzasToFinishAchievement = 10;

            var last10Orders = ordersSummaryManager.GetHistory(consecutivePizzasToFinishAchievement);
            if (last10Orders.Count < consecutivePizzasToFinishAchievement)
            {
                return;
            }

            // The ten most recent orders must all share the day of the latest one. With nine
            // served today and one from yesterday among the last ten, nothing unlocks.
            var lastOrderDay = last10Orders.Last().Day;
            var containsDifferent_DaysOfWork = last10Orders.Any(orderData => orderData.Day != lastOrderDay);
            if (containsDifferent_DaysOfWork)
            {
                return;
            }

            GamingPlatformManager.StatsAchievements.UnlockAchievement("PIZZA_TEN_IN_A_DAY");
        }

        private void ProgressAchievement(string achievementId, int value = 1)
        {
            // The counter stat id is the achievement id plus "_COUNTER", so "PIZZA_SERVED_PIZZAS"
            // increments "PIZZA_SERVED_PIZZAS_COUNTER".
            GamingPlatformManager.StatsAchievements.IncrementStatForAchievements(achievementId + ACHIEVEMENT_STAT_SUFFIX,
                value);
            UnityEngine.Debug.Log("PIZZA ACHIEVEMENTS PROGRESS: " + achievementId);
        }

        private void ProgressRerollOrdersAchievement(PizzaOrder order, PizzaOrder newOrder)
        {
            // Both the old and new order are ignored; each reroll adds one to the counter.
            ProgressAchievement("PIZZA_REROLL_ORDERS");
            PerformAllAchievementsDoneCheck();
        }

        private void ProgressRerollQuestsAchievement(PizzaQuest quest)
        {
            ProgressAchievement("PIZZA_REROLL_QUESTS");
            PerformAllAchievementsDoneCheck();
        }
    }
}
