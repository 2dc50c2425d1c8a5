/*
 * A clickable clock that skips the rest of the baking day. A click that passes CanSkip pauses
 * time, locks input and shows a confirmation popup. Accepting unlocks input and runs a coroutine
 * that speeds up the stands' simulation tick until the configured end hour, ends the day, then
 * waits out the end-of-day animation. Cancelling hides the popup and restores input.
 * couroutineWorking blocks a second skip while one is running.
 */
using System.Collections;
using UnityEngine;

namespace Baking
{
    /// <summary>
    /// Component that allows to skip end of day clock after click.
    /// </summary>
    public class Clock : Clickable
    {
        /// <summary>
        /// Written to simTickTimeMod for the duration of the skip and reset to 1 afterward.
        /// </summary>
        [SerializeField] private float timeMultipler = 600;
        [SerializeField] private float timeEndDayAnimation = 4f;
        /// <summary>
        /// Compared with CurrentDaySpan.TotalHours, so 11.1 means 11 hours and 6 minutes.
        /// </summary>
        [SerializeField] private float minimalHourToAllowSkip = 11.1f;

        private bool couroutineWorking;

        public float MinimalHourToAllowSkip
        {
            get
            {
                // In sandbox mode the threshold is 0, so the hour check always passes.
                if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.BakingSandbox))
                {
                    return 0f;
                }

                return minimalHourToAllowSkip;
            }
        }

        /// <inheritdoc/>
        public override void OnLeftClick()
        {
            if (CanSkip() == false)
            {
                return;
            }

            base.OnLeftClick();

            string text = Localization.Get("baking_skip_day");
            Game.KitchenServices.KitchenInput.SetCursor(Game.Input.JoystickControl, !Game.Input.JoystickControl);

            // Lock pausing
            LockInput(true);

            // Show Pop UP
            CS.GUI.GUIKitchen.Me.dlcDefaultPopup.Show(text, "", "", "", OnAccept, OnCancel, "", "", "", "");
        }

        /// <summary>
        /// A skip needs no skip already running, the day past the minimal hour, and at least one
        /// cake on checkout.
        /// </summary>
        public bool CanSkip()
        {
            // Already end of day
            if (couroutineWorking)
            {
                return false;
            }

            // Day isn't started
            if (Game.CurrentBakingGameService.BakingTime.CurrentDaySpan.TotalHours < MinimalHourToAllowSkip)
            {
                return false;
            }

            // Work is not pending
            if (Checkout.BakingCheckoutAnalyzer.IsAnyCakeOnCheckout() == false)
            {
                return false;
            }

            return true;
        }

        private void Update()
        {
            if (IsHovered)
            {
                Game.Input.LeftClick.GetButtonDown(true, "tut_skip_day");
            }
        }

        private IEnumerator SkipDayCoroutine()
        {
            // Starting Coroutine
            couroutineWorking = true;

            // Set flag
            Game.KitchenServices.KitchenInput.TimeSkipping = true;

            // Game time flow is multipled by timeMultipler 
            Game.KitchenServices.Stands.simTickTimeMod = timeMultipler;

            // Wait until the day is finished
            while (Game.CurrentBakingGameService.BakingTime.CurrentDateTime.Hour < Game.Configurations.Baking.Common.BakingTimeManagerData.EndDayHour)
            {
                yield return null;
            }
            // The multiplier is reset before EndDay so end-of-day processing runs at normal speed.
            Game.KitchenServices.Stands.simTickTimeMod = 1f;
            Game.CurrentGameService.DayFlow.EndDay();
            // The running flag and TimeSkipping are cleared only after the animation wait, keeping
            // the clock unclickable until then.
            yield return new WaitForSeconds(timeEndDayAnimation);

            // Coroutine finished
            couroutineWorking = false;

            // Remove flag
            Game.KitchenServices.KitchenInput.TimeSkipping = false;
        }

        /// <summary>
        /// Unlocking also unpauses time, which the coroutine needs so the clock can advance to the
        /// end hour.
        /// </summary>
        private void OnAccept()
        {
            // Pop Up Accepted
            LockInput(false);
            CS.GUI.GUIKitchen.Me.dlcDefaultPopup.Hide();

            // Start end of day
            StartCoroutine(SkipDayCoroutine());
        }

        private void OnCancel()
        {
            // Pop Up Cancel
            CS.GUI.GUIKitchen.Me.dlcDefaultPopup.Hide();
            Game.KitchenServices.KitchenInput.SetCursor(false, false);

            // Unlock pausing
            LockInput(false);
        }

        /// <summary>
        /// Lock and unlock input of game
        /// </summary>
        /// <param name="locked">If lock or unlock</param>
        private void LockInput(bool locked)
        {
            // Every lock made on click must be undone through this same method on both the accept
            // and cancel paths.
            CS.GUI.GUIKitchen.Me.BlockPauseMenu(locked);
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = !locked;
            LanleTix.Singleton<PhotoModeEffects>.Me.BlockPhotomode = locked;
            LanleTix.Singleton<ActionsManager>.Me.StandardActionsAreLocked = locked;
            if (locked)
            {
                LanleTix.Singleton<GameManager>.Me.PauseTime();
            }
            else
            {
                LanleTix.Singleton<GameManager>.Me.UnpauseTime();
            }
        }
    }
}
