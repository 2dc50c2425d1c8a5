/*
 * Timer control of the oven: a TimerComponent whose current value is its remaining time, with the
 * same hover window and per-frame left-click call as the temperature knob. Unlike the knob, its
 * click sound is tied to Set rather than to a mode-change event.
 */
using CS;
using CS.GUI;
using CS.Timer;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

namespace Baking
{
    public class BakingOvenTimerInteractable : TimerComponent, IBakingOvenInteractable, IClickable
    {
        [Header("BakingOvenTimerInteractable")]
        [SerializeField]
        private string knobRotateSound = "Fryer_Switch_Click";

        public float CurrentValue => RemainingTime;

        public void SetHighlight(bool active)
        {
            ShowOutline(active);
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            // Forces the range flag to true, ignoring LookForRange.
            base.OnHover(over, beforeClick, true);

            if (over)
            {
                shouldDisplayOnHover = true;
                sendInfoToHoverWindow();
            }
            else
            {
                shouldDisplayOnHover = false;
                hideHoverWindow();
            }
        }

        protected override void Update()
        {
            base.Update();

            if (CanTrigger && Game.KitchenServices.KitchenInput.CurrentHovered == this)
            {
                Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_UI_setoven");
            }
        }

        protected override void sendInfoToHoverWindow()
        {
            GUIKitchen.Me.hoverWindow.Show(this, transform);
        }

        protected override void Set(bool next)
        {
            // Base Set runs first, then the click sound, so every Set call clicks for either value
            // of next.
            base.Set(next);

            PlayRotateSoundOnLeftClick();
        }

        private void PlayRotateSoundOnLeftClick()
        {
            // An empty sound name mutes the click.
            if (!string.IsNullOrEmpty(knobRotateSound))
                MasterAudio.PlaySound3DAtTransformAndForget(knobRotateSound, transform, 1, null, 0);
        }
    }
}
