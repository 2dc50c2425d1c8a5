/*
 * A Clock the player clicks to end the day. The hover outline, the per-frame click hint and the
 * click itself are all gated on CanEndDay. A click opens the skip-day window with OnAccept as its
 * confirm callback, and OnAccept ends the day through the current day flow. The clock registers
 * with the kitchen object container on Start and unregisters on destroy.
 */
using CS.GUI;
using DG.Tweening;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class PizzaClock : Clock
    {
        public bool CanEndDay => CanBeClicked 
                              && Game.CurrentPizzaGameService.PizzaDayFlow != null 
                              && Game.CurrentPizzaGameService.PizzaDayFlow.CanEndDay;

        public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
        {
            // Acts only when the hover state flips, entering or leaving, not on repeated calls
            // with the same state.
            if ((!IsHovered && over) || (IsHovered && !over))
            {
                if (CanEndDay)
                {
                    ShowOutline(over, beforeClick);
                }
            }
        }

        public override void Start()
        {
            base.Start();
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        }

        public override void OnLeftClick()
        {
            if (CanEndDay)
            {
                TemporalSingleton<PizzaUI>.Me?.SkipDay?.InitBeforeOpen(OnAccept, true);
                TemporalSingleton<PizzaUI>.Me?.SkipDay?.OpenWindow();
            }
        }

        public void OnAccept()
        {
            Game.CurrentGameService.DayFlow?.EndDay();
        }

        private void Update()
        {
            // Runs every frame while this clock is the hovered object, so the hint is requested
            // again on each frame.
            if (Game.KitchenServices.KitchenInput.CurrentHovered == this && CanEndDay)
            {
                Game.Input.LeftClick.ShowUIHint("DLC_CC_tltp_clock");
            }
        }
    }
}
