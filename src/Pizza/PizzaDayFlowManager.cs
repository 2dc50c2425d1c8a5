/*
 * Drives a pizza day through its phases and runs the end-of-day sequence. StartDay sets PizzaTime.
 * NextPhase moves PizzaTime to FreeTime when no orders are open, or to PizzaOverTime otherwise; it
 * moves any other phase except FreeTime to FreeTime, and from FreeTime it ends the day. EndDay
 * starts a coroutine that locks input, audio and UI and fades into the day summary. The coroutine
 * then runs the end-of-day processing, waits for the summary to finish, prepares and starts the
 * next day, quick-saves, fades back and unlocks. Setting Phase raises OnPhaseChanged, but
 * restoring a saved phase does not.
 */
using System;
using System.Collections;
using Baking.GUI.PhoneUI;
using CS.GUI;
using CS.GUI.ScreenUI;
using Pizza.GUI.DaySummary;
using LanleTix;
using WI;

namespace Pizza
{
    public class PizzaDayFlowManager : DayFlowManager
    {
        public const float FADE_DURATION = 1f;
        public event Action<PizzaDayPhase> OnPhaseChanged;

        /// <summary>
        /// Plain delegate fields invoked at the very first and very last steps of the end-of-day
        /// coroutine.
        /// </summary>
        public Action EndOfDayBegan;
        public Action EndOfDayEnded;

        private PizzaDayPhase currentPhase;

        public PizzaDayPhase Phase
        {
            get => currentPhase;
            private set 
            {
                currentPhase = value;
                TriggerPhaseEvents(currentPhase);
            }
        }

        /// <summary>
        /// DuringNextDayCoroutine is set as soon as EndDay is called, so CanEndDay stays false for
        /// the whole sequence and the clock cannot start a second one.
        /// </summary>
        public bool CanEndDay => !DuringNextDayCoroutine && Phase == PizzaDayPhase.FreeTime;
        public bool CanTakeOrders => Phase == PizzaDayPhase.PizzaTime;

        /// <summary>
        /// Writes the backing field directly, so a loaded phase raises no OnPhaseChanged event.
        /// </summary>
        public void ApplySavePhase(PizzaDayPhase phase)
        {
            currentPhase = phase;
        }

        private void TriggerPhaseEvents(PizzaDayPhase currentPhase)
        {
            OnPhaseChanged?.Invoke(currentPhase);
        }

        public override void EndDay()
        {
            // Set before the coroutine starts and cleared near its end, so it stays true across
            // both fades and the summary.
            DuringNextDayCoroutine = true;
            Game.Coroutines.StartCoroutine(NextDayCoroutine());
        }

        private IEnumerator NextDayCoroutine(Action onEnd = null)
        {
            EndOfDayBegan?.Invoke();
            OnStartDayEndingProcess();
            PhoneController.Me?.ToggleVisible(false);
            GUIKitchen.Me.BlockPauseMenu(true);
            AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.NoRefundDay);
            RecipesManager.Me.active = false;
            GetPizzaAndMenuServices(out PizzaCustomMenuService menuService, out PizzaService pizzaService);
            HandleCustomMenuAutoSave(menuService, out bool shouldOpenCustomRecipeMenuWindow);
            yield return new UnityEngine.WaitForSeconds(2f);
            Game.KitchenServices.KitchenInput.DisableClick();
            yield return Game.Coroutines.StartCoroutine(CloseBoxOfStuff());
            yield return Game.Coroutines.StartCoroutine(CompleteCurrentStrategy());
            yield return Game.Coroutines.StartCoroutine(LockPlayerStand());
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
            PhotoModeEffects.Me.BlockPhotomode = true;
            ActionsManager.Me.StandardActionsAreLocked = true;
            if (Game.KitchenServices.FracturedObjects.FracturedObjectsCount != 0)
            {
                PlayerStats.Me.AchieveMilestone(PlayerStats.Milestones.DirtyKitchenAtEndDay);
            }
            DarkTonic.MasterAudio.MasterAudio.MuteEverything();
            MusicManager.Me.InstantMute(MusicManager.MusicMode.Radio);
            bool fadeEnded = false;
            PizzaDaySummaryView daySummary = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDaySummaryView>();
            // Passes OpenWindow as the first action and a callback that sets fadeEnded, which the
            // wait on the next line polls each frame.
            Game.UIFacade.FadeOutIn(daySummary.OpenWindow, () => fadeEnded = true, 1f);
            yield return new UnityEngine.WaitUntil(() => fadeEnded);
            // These run after the first fade completes and before waiting for the summary to
            // report Ended.
            ProcessTimersAtEndOfDay();
            ProcessInfiniteProductsAtEndOfDay();
            ProcessSwitchesAtEndOfDay();
            ProcessMicrowavesAtEndOfDay();
            ProcessPhonesAtEndOfDay();
            ProcessPerksAtEndOfDay();
            ProcessPlayerMovableAtEndOfDay();
            UnityEngine.Resources.UnloadUnusedAssets();
            // Blocks until the summary view reports Ended; nothing after this runs until the
            // player finishes the summary.
            yield return Game.Coroutines.StartCoroutine(ShowDayEndSummary(daySummary));
            OnDayEnded();
            PlayerStats.Me.ResetDailyStats();
            // PrepareDay resets the daily counters and advances the time manager, then StartDay
            // sets Phase to PizzaTime, which raises OnPhaseChanged.
            PrepareDay();
            StartDay();
            onEnd?.Invoke();
            RecipesManager.Me.disallowRecipeTrigger = false;
            // Saved after the new day has started, so the save holds start-of-day state with phase
            // PizzaTime.
            Game.SaveLoadManager.QuickSave();
            // The flag is reused for the second fade and must be reset, or the wait below would
            // pass at once.
            fadeEnded = false;
            Game.UIFacade.FadeOutIn(null, ()=> fadeEnded = true, FADE_DURATION);
            yield return new UnityEngine.WaitUntil(() => fadeEnded);
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
            MusicManager.Me.InstantUnmute(MusicManager.MusicMode.Radio);
            DarkTonic.MasterAudio.MasterAudio.UnmuteEverything();
            PhotoModeEffects.Me.BlockPhotomode = false;
            ActionsManager.Me.StandardActionsAreLocked = false;
            Game.KitchenServices.KitchenInput.EnableClick();
            RecipesManager.Me.active = true;
            ScreenGUI.Me?.RefreshOpened();
            GUIKitchen.Me.BlockPauseMenu(false);
            PhoneController.Me?.ToggleVisible(true);
            // Cleared before EndOfDayEnded fires, so listeners see the sequence as finished.
            DuringNextDayCoroutine = false;
            EndOfDayEnded?.Invoke();
        }

        private void GetPizzaAndMenuServices(out PizzaCustomMenuService menuService, out PizzaService pizzaService)
        {
            // menuService is null when there is no PizzaService or it has no custom menu service.
            if (Game.Services.TryGetService(out pizzaService) && pizzaService.CustomMenuService != null)
            {
                menuService = pizzaService.CustomMenuService;
            }
            else
            {
                menuService = null;
            }
        }

        private void HandleCustomMenuAutoSave(PizzaCustomMenuService menuService, out bool shouldOpenCustomRecipeMenuWindow)
        {
            // Example: threshold reached but menu disabled gives false; a null service or items
            // manager also gives false through the == true comparison.
            shouldOpenCustomRecipeMenuWindow = menuService?.MenuItemsManager?.IsRecipeThresholdReached == true && menuService.IsMenuEnabled;
            if (menuService != null && !menuService.WasAlreadyIntroduced)
            {
                if (shouldOpenCustomRecipeMenuWindow)
                {
                    Game.SaveLoadManager.Save("[Pizza] EnableCustomMenu", "");
                }
            }
        }

        private IEnumerator ShowDayEndSummary(PizzaDaySummaryView daySummary)
        {
            // Yields one frame before changing the cursor, then polls Ended once per frame.
            yield return null;
            Game.KitchenServices.KitchenInput.SetCursor(false, !Game.Input.JoystickControl);
            while (!daySummary.Ended)
                yield return null;
        }

        public override void PrepareDay()
        {
            if (Game.Services.TryGetService(out PizzaService pizzaService))
            {
                pizzaService.PlayerStats.ResetDaily();
                pizzaService.QuestsManager.ResetDailyCounter();
            }
            Game.CurrentGameService.Time.PrepareNextDay();
        }

        public override void StartDay()
        {
            OnDayStarted();
            Phase = PizzaDayPhase.PizzaTime;
            Game.CurrentGameService.Time.StartDay();
        }

        public void NextPhase()
        {
            switch (Phase)
            {
                case PizzaDayPhase.PizzaTime:
                    // The open-order count is read when the pizza phase runs out, and zero open
                    // orders skip overtime entirely.
                    if (Game.CurrentPizzaGameService.OrdersManager.CurrentOrdersCount == 0)
                    {
                        Phase = PizzaDayPhase.FreeTime;
                    }
                    else
                    {
                        Phase = PizzaDayPhase.PizzaOverTime;
                    }
                    break;
                case PizzaDayPhase.FreeTime:
                    EndDay();
                    break;

                // Reached from PizzaOverTime or any other phase besides PizzaTime and FreeTime;
                // PizzaTimeManager calls NextPhase once overtime has no orders left.
                default:
                    Phase = PizzaDayPhase.FreeTime;
                    break;
            }
        }
    }
}
