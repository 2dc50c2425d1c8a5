/*
 * Drives the end of a sushi workday and the rollover into the next one. EndDay starts a coroutine
 * that waits for moving actions to finish, then locks input, the pause menu, photo mode and time.
 * It shows the day summary until the window closes, then, between a fade in and a fade out, runs
 * the end-of-day processing and a quick save before unlocking gameplay. DuringNextDayCoroutine
 * stays set for the whole sequence, so EndDay calls made while it runs are ignored.
 */
using System;
using System.Collections;
using CS.GUI;
using LanleTix;
using CS.GUI.ScreenUI;
using DarkTonic.MasterAudio;
using Shelter;
using WI;

namespace Sushi
{
    public class SushiDayFlowManager : DayFlowManager
    {
        public override void PrepareDay()
        {
            Game.CurrentGameService.Time.PrepareNextDay();
        }

        public override void StartDay()
        {
            OnDayStarted();
            
            Game.CurrentSushiGameService.Orders.PrepareAvailableOrders();
            Game.CurrentGameService.Time.StartDay();
        }

        public override void EndDay()
        {
            // A second EndDay call made while the sequence runs returns here, so at most one
            // end-of-day coroutine runs at a time.
            if (DuringNextDayCoroutine)
            {
                return;
            }

            Game.Coroutines.StartCoroutine(EndWorkDayCoroutine());
        }

        private IEnumerator EndWorkDayCoroutine()
        {
            DuringNextDayCoroutine = true;

            // Polls once per frame, so locking starts only after every moving action has finished.
            while (ActionsManager.Me.SomethingIsMoving)
            {
                yield return null;
            }

            OnStartDayEndingProcess();
            
            yield return LockGameplay();
            GUIKitchen.Me.money.HideInstant();
            yield return ShowDayEndSummary();
            
            yield return FadeIn();
            ProcessEndDay();
            yield return null;
            // A failed quick save is only logged with its stack trace, and the coroutine goes on
            // to fade out and unlock gameplay.
            try
            {
                Game.SaveLoadManager.QuickSave();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Save at end of day was not performed due to error.\n" + e.StackTrace);
            }
            yield return FadeOut();
            
            yield return UnlockGameplay();

            DuringNextDayCoroutine = false;
        }

        /// <summary>
        /// Runs while the screen is faded. Daily stats are reset after OnDayEnded and before
        /// PrepareDay and StartDay. CurrentDay is incremented only after StartDay, so anything
        /// StartDay runs still sees the previous day number.
        /// </summary>
        private void ProcessEndDay()
        {
            LanleTix.Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.NoRefundDay);

            if (Game.KitchenServices.FracturedObjects.FracturedObjectsCount != 0)
                PlayerStats.Me.AchieveMilestone(PlayerStats.Milestones.DirtyKitchenAtEndDay);

            ProcessTimersAtEndOfDay();
            ProcessInfiniteProductsAtEndOfDay();
            ProcessSwitchesAtEndOfDay();
            ProcessMicrowavesAtEndOfDay();
            ProcessPhonesAtEndOfDay();
            ProcessPerksAtEndOfDay();
            ProcessPlayerMovableAtEndOfDay();

            // PerformanceFix - clear memory at the end of the day.
            UnityEngine.Resources.UnloadUnusedAssets();

            OnDayEnded();
            
            PlayerStats.Me.ResetDailyStats();
            
            PrepareDay();
            StartDay();
            Game.CurrentSushiGameService.SushiTime.CurrentDay++;

            // Recipe triggering is allowed again only after the new day has been started.
            TemporalSingleton<RecipesManager>.Me.disallowRecipeTrigger = false;
        }

        /// <summary>
        /// The order matters. The pause menu, recipes and clicks are disabled first, and any stand
        /// lock is awaited. The current strategy is then completed and the player stand locked.
        /// Movement, photo mode and standard actions are blocked next, and time is paused last.
        /// </summary>
        private IEnumerator LockGameplay()
        {
            GUIKitchen.Me.BlockPauseMenu(true);
            TemporalSingleton<RecipesManager>.Me.active = false;
            Game.KitchenServices.KitchenInput.DisableClick();

            yield return WaitWhileLocking();

            yield return CompleteCurrentStrategy();
            yield return LockPlayerStand();

            // We need to exit decorating for a bit to not enter input loop while time is paused.
            // Otherwise, game freezes.
            {
                var rollingMat = Game.KitchenServices.ObjectContainer.GetObject<RollingMat>();
                rollingMat.TryExitDecoration();

                var nigiriCreationStand = Game.KitchenServices.ObjectContainer.GetObject<NigiriCreationStand>();
                nigiriCreationStand.TryExitDecoration();
            
                // Clicks are disabled again after the decoration exits, and any stand lock that
                // started in between is awaited before time is paused.
                Game.KitchenServices.KitchenInput.DisableClick();
                yield return WaitWhileLocking();
            }
            
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
            Singleton<PhotoModeEffects>.Me.BlockPhotomode = true;
            Singleton<ActionsManager>.Me.StandardActionsAreLocked = true;
            Singleton<GameManager>.Me.PauseTime();
        }

        /// <summary>
        /// Checks the static locked stand once per frame and finishes on the first frame where it
        /// is not locking, which can be the first check.
        /// </summary>
        private IEnumerator WaitWhileLocking()
        {
            while (Stand.LockedStand.locking)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Reverses LockGameplay and also unmutes the radio music and all MasterAudio sound. Time
        /// is unpaused last. Nothing is awaited, so it finishes in the same frame.
        /// </summary>
        private IEnumerator UnlockGameplay()
        {
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;

            MusicManager.Me.InstantUnmute(MusicManager.MusicMode.Radio);
            MasterAudio.UnmuteEverything();
            
            Singleton<PhotoModeEffects>.Me.BlockPhotomode = false;
            Singleton<ActionsManager>.Me.StandardActionsAreLocked = false;
            Game.KitchenServices.KitchenInput.EnableClick();
            TemporalSingleton<RecipesManager>.Me.active = true;
            ScreenGUI.Me?.RefreshOpened();
            
            GUIKitchen.Me.BlockPauseMenu(false);
            Singleton<GameManager>.Me.UnpauseTime();
            yield break;
        }

        /// <summary>
        /// Opens the summary window, then yields each frame until the window is inactive, holding
        /// the end-of-day sequence at this point.
        /// </summary>
        private IEnumerator ShowDayEndSummary()
        {
            GUIKitchen.Me.sushi.DaySummary.OpenWindow();
            while (GUIKitchen.Me.sushi.DaySummary.IsActive)
            {
                yield return null;
            }
        }
    }
}
