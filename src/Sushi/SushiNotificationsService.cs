/*
 * Keeps per-type badge state for newly unlocked recipes, sets, products and suppliers, and shows
 * in-world notifications and pausing popups in response to game events. Initialize builds one
 * BadgeNotificationsData per BadgeType and registers for saving; event subscriptions wait in a
 * coroutine until a game is running, and Deinitialize undoes both. Badge changes raise
 * BadgesChanged only when a badge really turns on or off. Recipe unlocks are batched into one
 * notification after a quiet period, and per-second checks warn once per day before each phase
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.GUI.ScreenUI;
using DarkTonic.MasterAudio;
using Parcel;
using Sushi.GUI.Notifications;
using Initialization;
using Sushi.DataArchive;
using Sushi.GUI;
using Sushi.Tutorial;
using UnityEngine;
using LanleTix;
using CS.GUI;

namespace Sushi
{
    public class SushiNotificationsService : IInitializable, ISaveable
    {
        /// <summary>
        /// Every value of the enum, read once; Initialize creates data for each and SaveData
        /// indexes the map by each.
        /// </summary>
        public static BadgeType[] BadgeTypes { get; } = (BadgeType[])Enum.GetValues(typeof(BadgeType));
        
        public event Action BadgesChanged;

        public bool SaveInDefaultSave => false;

        public int SavePriority => 0;

        public bool Initialized { get; private set; }
        
        private readonly Dictionary<BadgeType, BadgeNotificationsData> badgeDataByType = new Dictionary<BadgeType, BadgeNotificationsData>();

        /// <summary>
        /// Resolved on each use from the kitchen GUI, so that GUI must exist when a notification is
        /// shown.
        /// </summary>
        private GUINotificationsController NotificationsController => GUIKitchen.Me.sushi.NotificationsController;
        
        private ProductsManager productsManager;
        /// <summary>
        /// Product ids that may raise a badge, built once at Initialize from the current kitchen's
        /// price data.
        /// </summary>
        private HashSet<int> productsThatNotify;
        private Coroutine subscribeCoroutine;

        /// <summary>
        /// Unlocks counted since the last recipe notification; reset when the aggregation routine
        /// shows it.
        /// </summary>
        private int recentlyUnlockedRecipesCount;
        /// <summary>
        /// Non-null while an aggregation is pending, which keeps a second routine from starting.
        /// </summary>
        private Coroutine recipeNotificationsAggregationRoutine;
        
        // Notifications of end/start day phases
        private bool prepPhaseEndSoonShownToday;
        /// <summary>
        /// These flags and the prep one above keep each end-soon warning to one showing per day;
        /// OnDayEnded clears all three.
        /// </summary>
        private bool dayEndSoonShownToday;
        private bool cleanupEndSoonShownToday;

        public void Initialize(Action initialized)
        {
            // Calling Initialize again without Deinitialize throws, as Add rejects a badge type
            // already present.
            productsThatNotify = GetProductsThatNotify();
            foreach (BadgeType badgeType in BadgeTypes)
            {
                badgeDataByType.Add(badgeType, new BadgeNotificationsData());
            }
            
            Game.SaveLoadManager.RegisterToSave(this);

            // Kept so Deinitialize can stop the routine if it is still waiting.
            subscribeCoroutine = Game.Coroutines.StartCoroutine(SubscribeEventsRoutine());

            Initialized = true;
            initialized?.Invoke();
        }

        private IEnumerator SubscribeEventsRoutine()
        {
            // Subscriptions wait until GameManager reports a game in progress and then one more
            // frame before touching the current sushi game services.
            while (!GameManager.DuringGame)
            {
                yield return null;
            }
            yield return null;

            Game.CurrentSushiGameService.Recipes.RecipeUnlocked += OnRecipeUnlocked;
            Game.CurrentSushiGameService.Recipes.SetUnlocked += OnSetUnlocked;
            Game.CurrentSushiGameService.PlayerStats.LevelGained += OnLevelGained;
            Game.CurrentSushiGameService.PlayerStats.SupplierUnlocked += OnSupplierUnlocked;
            Game.CurrentSushiGameService.SushiTime.Register(TimeEventType.NextSecond, OnNextSecond);
            Game.CurrentSushiGameService.SushiTime.CurrentPhaseChanged += OnCurrentDayPhaseChanged;
            Game.CurrentSushiGameService.SushiDayFlow.DayEnded += OnDayEnded;
            Game.CurrentSushiGameService.Parcels.ParcelCreated += OnParcelCreated;
            SushiDoorParcelInteraction.ParcelCausedSpawnersFill += OnParcelFilledSpawners;

            productsManager = TemporalSingleton<ProductsManager>.Me;
            productsManager.ProductUnlocked += OnProductUnlocked;
            
            // Add badges for everything unlocked after Sushi loading
            Game.CurrentSushiGameService.PlayerStats.UnlockMissingProgressionItems();
        }

        public void Deinitialize()
        {
            // After this, badge queries throw until Initialize rebuilds the per-type data.
            badgeDataByType.Clear();
            productsThatNotify = null;
            
            if (subscribeCoroutine != null)
            {
                Game.Coroutines.StopCoroutine(subscribeCoroutine);
                subscribeCoroutine = null;
            }
            
            Game.SaveLoadManager.UnregisterFromSave(this);
            
            // Removing a handler that was never added leaves a C# event unchanged, so these lines
            // run the same whether or not the subscribe routine got that far.
            Game.CurrentSushiGameService.Recipes.RecipeUnlocked -= OnRecipeUnlocked;
            Game.CurrentSushiGameService.Recipes.SetUnlocked -= OnSetUnlocked;
            Game.CurrentSushiGameService.PlayerStats.LevelGained -= OnLevelGained;
            Game.CurrentSushiGameService.PlayerStats.SupplierUnlocked -= OnSupplierUnlocked;
            Game.CurrentSushiGameService.SushiTime.Unregister(TimeEventType.NextSecond, OnNextSecond);
            Game.CurrentSushiGameService.SushiTime.CurrentPhaseChanged -= OnCurrentDayPhaseChanged;
            Game.CurrentSushiGameService.SushiDayFlow.DayEnded -= OnDayEnded;
            Game.CurrentSushiGameService.Parcels.ParcelCreated -= OnParcelCreated;
            SushiDoorParcelInteraction.ParcelCausedSpawnersFill -= OnParcelFilledSpawners;
            
            if (productsManager != null)
            {
                productsManager.ProductUnlocked -= OnProductUnlocked;
                productsManager = null;
            }

            Initialized = false;
        }

        private HashSet<int> GetProductsThatNotify()
        {
            var productIds = new HashSet<int>();
            var kitchenId = LanleTix.Singleton<GameManager>.Me.KitchenID;
            // Only price entries of the PRODUCTS asset bundle type count; ids on the configured
            // ignore list are then removed.
            foreach (var priceData in Game.Configurations.Common.Prices.PricesConfigurationData.GetPriceDataCollection(kitchenId))
            {
                if (priceData.AssetBundleType == AssetBundleType.PRODUCTS)
                {
                    productIds.Add(priceData.Id);
                }
            }

            foreach (var badgeIgnoredProductId in Game.Configurations.Sushi.Notifications.BadgeIgnoredProducts)
            {
                productIds.Remove(badgeIgnoredProductId);
            }

            return productIds;
        }

        public ISavePack SaveYourself()
        {
            // A fresh pack per save, because SaveData appends to the pack's list.
            return new NotificationsServiceSaveData().SaveData(badgeDataByType);
        }

        public void SetDataFromSave(NotificationsServiceSaveData saveData)
        {
            // LoadData resets every type before re-adding saved badges; listeners are told once
            // afterwards.
            saveData.LoadData(badgeDataByType);
            
            BadgesChanged?.Invoke();
        }

        private void OnSetUnlocked(int setId)
        {
            AddBadge(BadgeType.SetRecipe, setId);
        }

        private void OnProductUnlocked(int productId)
        {
            // Products outside productsThatNotify unlock without a badge.
            if (productsThatNotify.Contains(productId))
            {
                AddBadge(BadgeType.Product, productId);
            }
        }

        private void OnSupplierUnlocked(FishSupplier supplier)
        {
            AddBadge(BadgeType.Supplier, supplier.Id);
        }

        private void AddBadge(BadgeType badgeType, int id)
        {
            var badgeData = GetBadgeData(badgeType);
            // Listeners are notified only when the id was not already active.
            if (badgeData.AddBadge(id))
            {
                BadgesChanged?.Invoke();
            }
        }
        
        public void ClearBadge(BadgeType badgeType, int id)
        {
            ClearBadge(GetBadgeData(badgeType), id);
        }
        
        // Getters

        public bool HasBadge(BadgeType badgeType, int id)
        {
            return GetBadgeData(badgeType).HasBadge(id);
        }

        public int GetBadgeCount(BadgeType badgeType)
        {
            return GetBadgeData(badgeType).BadgeCount;
        }
        
        /// <summary>
        /// Sums the counts of the given types; a type repeated in the sequence is counted each
        /// time.
        /// </summary>
        public int GetBadgeCount(IEnumerable<BadgeType> badgeTypes)
        {
            return badgeTypes.Sum(GetBadgeCount);
        }

        private BadgeNotificationsData GetBadgeData(BadgeType badgeType)
        {
            // Throws KeyNotFoundException for a type with no entry, as after Deinitialize.
            return badgeDataByType[badgeType];
        }

        private void ClearBadge(BadgeNotificationsData badgeData, int id)
        {
            // Clearing an id that has no active badge raises nothing.
            if (badgeData.ClearBadge(id))
            {
                BadgesChanged?.Invoke();
            }
        }

        #region In-world notifications
        
        private void OnCurrentDayPhaseChanged(SushiDayPhase previous,SushiDayPhase current)
        {
            // The key is built from the phase that just ended, for example Preparation ending
            // gives phaseEnd_Preparation.
            NotificationsController.ShowGenericNotification($"phaseEnd_{previous.ToString()}");
        }

        private void OnParcelCreated(Parcel.ParcelData parcelData)
        {
            // Currently, we don't want to show notification after purchasing anything - player has to buy
            // new recipes etc. to progress anyways.

            if (parcelData.SenderId != "sushiShop")
            {
                // Parcels from any other sender announce a delivery at the door.
                NotificationsController.ShowGenericNotification("orderAtTheDoor");
            }
        }
        
        private void OnParcelFilledSpawners()
        {
            NotificationsController.ShowGenericNotification("spawnersRestocked");
        }

        #endregion
        
        private void OnLevelGained(int currentLevel)
        {
            TriggerLevelNotifications(currentLevel);
        }

        public void TriggerLevelNotifications(int level)
        {
            // The reward popup is used only when the level has rewards, their supplier id
            // resolves, and a belt is awarded; otherwise a plain level-up notification appears.
            if (ShouldDisplayLevelUpPopup(level, out var rewards, out var supplier))
            {
                // Level Up reward popup displays Black Belt notification on its own
                Game.Coroutines.StartCoroutine(ShowLevelUpNotificationsCoroutine(rewards, supplier));
            }
            else
            {
                NotificationsController.ShowLevelUpNotification(level);
            }
        }

        private static bool ShouldDisplayLevelUpPopup(int level, out LevelUpRewards rewards, out FishSupplier supplier)
        {
            var progression = Game.Configurations.Sushi.Progression;
            if (!progression.TryGetRewards(level, out rewards))
            {
                supplier = null;
                return false;
            }

            return progression.TryGetSupplier(rewards.UnlockedSupplierId, out supplier) && rewards.AwardedBelt != MasteryBelt.None;
        }

        /// <summary>
        /// Coroutine used when the player levels up over the day, and it reaches the level which
        /// awards them a belt and unlocks a supplier, both of which are displayed in the popup.
        /// In this case, we want to delay the black belt popup until after the level up popup is closed.
        /// </summary>
        private IEnumerator ShowLevelUpNotificationsCoroutine(LevelUpRewards rewards, FishSupplier supplier)
        {
            // Time stays paused across both the level-up popup and any black belt popup that
            // follows.
            LanleTix.Singleton<GameManager>.Me.PauseTime();
            
            var levelUpWindow = GUIKitchen.Me.sushi.LevelUpPopup;
            levelUpWindow.OpenWindow(rewards, supplier);
            yield return AwaitWindowClosed(levelUpWindow);

            // Only a black belt adds the second popup, opened after the level-up window closes.
            if (rewards.AwardedBelt == MasteryBelt.Black)
            {
                var blackBeltPopup = GUIKitchen.Me.sushi.BlackBeltPopup;
                blackBeltPopup.OpenWindow();
                yield return AwaitWindowClosed(blackBeltPopup);
            }
            
            LanleTix.Singleton<GameManager>.Me.UnpauseTime();
        }

        private IEnumerator AwaitWindowClosed(GUIGenericWindow window)
        {
            // Polled once per frame; the coroutine ends on the first frame the window is inactive.
            while (window.IsActive)
            {
                yield return null;
            }
        }

        private void OnNextSecond(ITimeService timeService)
        {
            // Phase end times are seconds since the day started: prep ends at its duration, the
            // regular phase ends after prep plus regular duration, and cleanup ends at the day
            // total.
            var dayRealtimeSeconds = Game.CurrentSushiGameService.SushiTime.DayRealtimeSeconds;
            var prepPhaseEndsAt = Game.Configurations.Sushi.Common.TimeData.PreparationPhaseDuration;
            var dayEndsAt = prepPhaseEndsAt + Game.Configurations.Sushi.Common.TimeData.RegularPhaseDuration;
            var cleanupEndsAt = Game.Configurations.Sushi.Common.TimeData.DayTotalDuration;
            var prepPhaseEndSoonTime = Game.Configurations.Sushi.Notifications.ShowPrepPhaseEndsSoonSecondsBefore;
            var dayEndSoonTime = Game.Configurations.Sushi.Notifications.ShowDayEndsSoonSecondsBefore;
            var cleanupEndSoonTime = Game.Configurations.Sushi.Notifications.ShowCleanupEndsSoonSecondsBefore;

            switch (Game.CurrentSushiGameService.SushiTime.CurrentPhase)
            {
                case SushiDayPhase.Preparation:
                    // Example: with a 120-second prep phase and a 15-second lead, the warning
                    // fires on the first tick at or after 105 seconds, once per day.
                    if (!prepPhaseEndSoonShownToday && dayRealtimeSeconds >= prepPhaseEndsAt - prepPhaseEndSoonTime)
                    {
                        NotificationsController.ShowGenericNotification("prepPhaseEndSoon");
                        prepPhaseEndSoonShownToday = true;
                    }
                    break;
                case SushiDayPhase.Regular:
                    if (!dayEndSoonShownToday && dayRealtimeSeconds >= dayEndsAt - dayEndSoonTime)
                    {
                        NotificationsController.ShowGenericNotification("dayEndSoon");
                        dayEndSoonShownToday = true;
                    }
                    break;
                case SushiDayPhase.Cleanup:
                    if (!cleanupEndSoonShownToday && dayRealtimeSeconds >= cleanupEndsAt - cleanupEndSoonTime)
                    {
                        NotificationsController.ShowGenericNotification("cleanupEndSoon");
                        cleanupEndSoonShownToday = true;
                    }
                    break;
                default:
                    // Any phase outside these three throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void OnDayEnded()
        {
            // Resetting the flags lets each warning fire again on the next day.
            prepPhaseEndSoonShownToday = false;
            dayEndSoonShownToday = false;
            cleanupEndSoonShownToday = false;
        }

        #region Recipe unlocked notifications

        private void OnRecipeUnlocked(int recipeId)
        {
            AddBadge(BadgeType.SushiRecipe, recipeId);
            
            recentlyUnlockedRecipesCount++;

            // Only one aggregation routine runs at a time; further unlocks just bump the counter
            // it watches.
            if (recipeNotificationsAggregationRoutine is null)
            {
                recipeNotificationsAggregationRoutine = Game.Coroutines.StartCoroutine(RecipeNotificationsAggregationRoutine());
            }
            
            // Checked after every unlock, so the popup appears when the last configured recipe is
            // unlocked.
            TryShowAllRecipesUnlockedPopup();
        }

        private IEnumerator RecipeNotificationsAggregationRoutine()
        {
            var currentWaitTime = 0f;
            // Read once when the routine starts; changes to the setting apply to the next
            // aggregation.
            var aggregationTime = Game.Configurations.Sushi.Notifications.RecipeNotificationsAggregationTime;

            var previousRecipeCount = recentlyUnlockedRecipesCount;

            // The routine ends only after aggregationTime passes without a new unlock, and any new
            // unlock resets the wait. Example: with 2 seconds, unlocks at 0 and 1.5 seconds show
            // one notification for 2 recipes at about 3.5 seconds.
            while (currentWaitTime < aggregationTime)
            {
                if (recentlyUnlockedRecipesCount != previousRecipeCount)
                {
                    // New notification was added, reset the inner timer
                    previousRecipeCount = recentlyUnlockedRecipesCount;
                    currentWaitTime = 0f;
                }
                else
                {
                    // Frame time accumulates only on frames with no new unlock.
                    currentWaitTime += Time.deltaTime;
                }

                yield return null;
            }

            // The count shown includes every unlock since the routine began, then starts again
            // from zero.
            NotificationsController.ShowNewRecipesNotification(recentlyUnlockedRecipesCount);
            recentlyUnlockedRecipesCount = 0;

            // Cleared last so the next unlock starts a new aggregation.
            recipeNotificationsAggregationRoutine = null;
        }

        private void TryShowAllRecipesUnlockedPopup()
        {
            var allRecipes = Game.Configurations.Sushi.Recipes.SushiRecipes;
            // Finished only when every configured recipe is unlocked; All is true for an empty
            // list.
            var isFinished = allRecipes.All(recipe => Game.CurrentSushiGameService.Recipes.IsUnlocked(recipe));
            if (isFinished)
            {
                ShowAllRecipesUnlockedPopup();
            }
        }

        #endregion

        #region Blocking notifications (freeze game, display a popup)

        public void ShowWelcomePopup()
        {
            ShowBlockingGenericPopup("DLC_Sushi_WelcomeScreen");
        }

        public void ShowAllRecipesUnlockedPopup()
        {
            ShowBlockingGenericPopup("DLC_Sushi_AllTrophiesGained");
        }

        public void ShowBlockingGenericPopup(string message)
        {
            // Returns immediately; the pause and popup run in a coroutine on the shared game
            // runner.
            Game.Coroutines.StartCoroutine(ShowGenericPopup(message));
        }

        private IEnumerator ShowGenericPopup(string message)
        {
            // Game time stays paused from opening until the popup window is no longer active.
            LanleTix.Singleton<GameManager>.Me.PauseTime();
            
            var popup = GUIKitchen.Me.sushi.NotificationPopup;
            popup.OpenWindow(message);
            yield return AwaitWindowClosed(popup);
            
            LanleTix.Singleton<GameManager>.Me.UnpauseTime();
        }

        #endregion
    }
}
