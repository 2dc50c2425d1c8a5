/*
 * Clock stand that shows in-game time and lets the player end the day. Start registers it with the
 * kitchen object container and the time service, and OnDestroy unregisters both; the display is
 * redrawn as HH:mm on every in-game minute. A click opens a confirmation popup, and confirming
 * raises ClockClicked and then ends the day. The outline, the hint and the click all require
 * CanEndDay.
 */
using System;
using Shelter.GUI;
using LanleTix;

namespace Shelter
{
    public class ShelterClock : Stand
    {
        [UnityEngine.Header("Shelter Clock")]
        [UnityEngine.SerializeField] private TMPro.TMP_Text timeDisplay;

        public event Action ClockClicked;

        /// <summary>
        /// False in sandbox mode, while the next-day transition runs or while a tutorial blocks the
        /// clock; a missing shelter service or tutorial does not block it.
        /// </summary>
        public bool CanEndDay => !GameManager.Me.IsSandboxMode && CanBeClicked
                                                               && !global::Game.CurrentGameService.DayFlow.DuringNextDayCoroutine
                                                               && !(Game.CurrentShelterGameService?.Tutorial?
                                                                   .ClockBlocked == true);

        public override void Start()
        {
            base.Start();

            global::Game.KitchenServices.ObjectContainer.RegisterObject(this);
            // In sandbox mode the display starts at the configured start hour rounded to an
            // integer, so 7.6 shows 08:00.
            if (GameManager.Me.IsSandboxMode)
                SetTime(timeDisplay, UnityEngine.Mathf.RoundToInt(global::Game.Configurations.Shelter.Common.TimeData.StartHour), 0);

            global::Game.CurrentGameService.Time.Register(TimeEventType.NextMinute, NextMinute);
        }

        private void OnDestroy()
        {
            global::Game.KitchenServices.ObjectContainer.UnRegisterObject(this);
            global::Game.CurrentGameService.Time.Unregister(TimeEventType.NextMinute, NextMinute);
        }

        private void Update()
        {
            if (global::Game.KitchenServices.KitchenInput.CurrentHovered == this && CanEndDay)
            {
                global::Game.Input.LeftClick.ShowUIHint("DLC_CC_tltp_clock");
            }
        }

        public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
        {
            // Acts only when the hover state actually changes and does not call the base hover
            // handling.
            if ((!IsHovered && over) || (IsHovered && !over))
                if (CanEndDay)
                    ShowOutline(over, beforeClick);
        }

        public override void OnLeftClick()
        {
            if (CanEndDay)
            {
                GUIShelter.Me.SmallPopup.OpenWindow("shelter_endDayPopup_title", OnConfirmedClick);
            }
        }

        private void OnConfirmedClick()
        {
            ClockClicked?.Invoke();
            // Listeners on ClockClicked run before the day ends.
            Game.CurrentGameService.DayFlow.EndDay();
        }

        private void NextMinute(ITimeService tm)
        {
            SetTime(timeDisplay, tm.Hour, tm.Minute);
        }

        private void SetTime(TMPro.TMP_Text targetText, int hour, int minute)
        {
            // Pads both values to two digits, so hour 9 and minute 5 show 09:05.
            targetText.text = string.Format("{0:00}:{1:00}", hour, minute);
        }
    }
}
