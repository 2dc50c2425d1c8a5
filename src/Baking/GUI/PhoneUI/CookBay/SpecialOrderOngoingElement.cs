/*
 * Row for an accepted order that counts down in game time. While enabled it subscribes to the
 * per-second time event, and each tick recomputes the time until RealizationDate. It hides the row
 * once that time reaches zero and otherwise redraws. Before RealizationCheckoutBeginDate the row
 * counts down to that start; afterwards it shows a waiting message with the minutes left and a
 * countdown to RealizationDate.
 */
using System;
using System.Text;
using Baking.GameplayFlow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SpecialOrderOngoingElement : SpecialOrderElementBase
    {
        [SerializeField]
        private TextMeshProUGUI timeText;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI deliveryInfoText;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI deliveryInfoWholeText;
        [SerializeField]
        private Image barFill;

        protected TimeSpan timeLeftToFinish;

        /// <summary>
        /// Rich-text wrapper for each unit label: {0} receives the localized unit, so labels get a
        /// fixed size and color while the numbers stay plain.
        /// </summary>
        protected string timeFormat => "<size=50><color=#6B90C4>{0}</color></size>";

        protected string GetTimeText(TimeSpan timeSpan)
        {
            return GetTimeText(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        /// <summary>
        /// Each part is a number, a label and a space, and a larger unit forces the smaller ones.
        /// Seconds are never printed but still force a minute part: 1 d 0 h 5 min gives day, hour
        /// and minute parts, 0 h 0 min 30 s gives only a 0-minute part, and an all-zero span gives
        /// an empty string.
        /// </summary>
        protected string GetTimeText(int day, int hour, int minute, int second)
        {
            var stringBuilder = new StringBuilder();

            if (day > 0)
            {
                stringBuilder.Append(day.ToString());
                stringBuilder.AppendFormat(timeFormat, Localization.Get("duration_d"));
                stringBuilder.Append(" ");
            }

            if (day > 0 || hour > 0)
            {
                stringBuilder.Append(hour.ToString());
                stringBuilder.AppendFormat(timeFormat, Localization.Get("duration_h"));
                stringBuilder.Append(" ");
            }

            if (day > 0 || hour > 0 || minute > 0 || second > 0)
            {
                stringBuilder.Append(minute.ToString());
                stringBuilder.AppendFormat(timeFormat, Localization.Get("duration_m"));
                stringBuilder.Append(" ");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// For example, 3700 seconds becomes 1 h 1 min 40 s and prints the hour and minute parts.
        /// </summary>
        protected string GetTimeText(int timeInSeconds)
        {
            var timeSpan = new TimeSpan(0, 0, timeInSeconds);
            return GetTimeText(timeSpan);
        }

        /// <summary>
        /// Registration pairs with OnDisable, so hidden pooled rows stop ticking, including after
        /// RemoveObject deactivates this one.
        /// </summary>
        protected override void OnEnable()
        {
            Game.CurrentGameService.Time.Register(TimeEventType.NextSecond, UpdateTime);
        }

        protected override void OnDisable()
        {
            Game.CurrentGameService.Time.Unregister(TimeEventType.NextSecond, UpdateTime);
        }

        protected override void Init()
        {
            base.Init();
        }

        protected virtual void UpdateTime(ITimeService timeManager)
        {
            timeLeftToFinish = order.RealizationDate - Game.CurrentBakingGameService.BakingTime.CurrentDateTime;

            if (timeLeftToFinish.TotalSeconds <= 0)
            {
                RemoveObject();
                return;
            }

            UpdateView();
        }

        protected virtual void UpdateView()
        {
            // Before checkout opens, the row shows the countdown to RealizationCheckoutBeginDate
            // with the short delivery label and hides the whole-text message.
            if (Game.CurrentBakingGameService.BakingTime.CurrentDateTime < order.RealizationCheckoutBeginDate)
            {
                SetTimeObjectsState(true);

                // The label receives the key itself, not a Localization.Get result as on the
                // whole-text path below.
                deliveryInfoText.text = "DLC_CC_deliveryarr";
                timeText.text = GetTimeText(order.RealizationCheckoutBeginDate - Game.CurrentBakingGameService.BakingTime.CurrentDateTime);

                return;
            }

            SetTimeObjectsState(false);

            // TimeSpan.Minutes is the minute component only: with 1 h 5 min left, the message
            // shows 5.
            var minutesLeft = (order.RealizationDate - Game.CurrentBakingGameService.BakingTime.CurrentDateTime).Minutes;
            var deliveryText = Localization.Get("DLC_CC_deliverywaitfor").Replace("[x]", minutesLeft.ToString());
            deliveryInfoWholeText.text = deliveryText;

            timeText.text = GetTimeText(order.RealizationDate - Game.CurrentBakingGameService.BakingTime.CurrentDateTime);
        }

        private void SetTimeObjectsState(bool active)
        {
            // True shows the short label and timer and hides the whole-text message; false does
            // the reverse. Each SetActive runs only when the state differs.
            var shouldBeActive = !active;
            if (deliveryInfoWholeText.gameObject.activeSelf != shouldBeActive)
            {
                deliveryInfoWholeText.gameObject.SetActive(shouldBeActive);
            }

            if (deliveryInfoText.gameObject.activeSelf != active)
            {
                deliveryInfoText.gameObject.SetActive(active);
            }

            if (timeText.gameObject.activeSelf != active)
            {
                timeText.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Hides the base SetData rather than overriding it, so this redraw runs only through a
        /// SpecialOrderOngoingElement-typed reference. That is why SpecialOrdersView casts before
        /// calling.
        /// </summary>
        public new void SetData(IBakingSpecialOrderRead order, Action onShowInfoAction)
        {
            base.SetData(order, onShowInfoAction);
            timeLeftToFinish = order.RealizationCheckoutBeginDate - Game.CurrentBakingGameService.BakingTime.CurrentDateTime;

            UpdateView();
        }
    }
}
