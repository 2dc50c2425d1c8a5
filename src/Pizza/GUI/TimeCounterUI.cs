/*
 * Counts down a remaining time and formats durations as localized day, hour, minute and second
 * text, with optional TextMeshPro size and colour tags. SetData stores the remaining span and
 * fixes an end time from Time.time. While enabled, the component registers with the game time
 * service's NextSecond event, recomputes the remaining time against that end and redraws while it
 * is not negative. The static GetTimeText is also used by TimeCounterAscendentUI.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using LanleTix;

namespace Pizza.GUI
{
    [AddComponentMenu("UI Time Counter")]
    public class TimeCounterUI : UIBehaviour
    {
        [SerializeField] private TextMeshProUGUI timeLeftValueLabel;
        [SerializeField] private TimeTextFormat timeFormat = null;
        [SerializeField] private TimeTextFormat suffixFormat = null;
        [SerializeField] private bool boldValue = false;

        [ReadOnly]
        [SerializeField]
        private System.TimeSpan timeLeft;

        public System.TimeSpan TimeLeft => timeLeft;
        public System.TimeSpan StartTime { get; private set; }
        public System.TimeSpan EndTime { get; private set; }

        /// <summary>
        /// Start and end come from Time.time, which is scaled game time, so the countdown stops
        /// while the time scale is zero.
        /// </summary>
        public void SetData(System.TimeSpan timeLeft)
        {
            this.timeLeft = timeLeft;

            StartTime = System.TimeSpan.FromSeconds(Time.time);
            EndTime = System.TimeSpan.FromSeconds(Time.time) + this.timeLeft;
        }

        protected override void OnEnable()
        {
            Game.CurrentGameService.Time.Register(TimeEventType.NextSecond, UpdateTime);
        }

        protected override void OnDisable()
        {
            Game.CurrentGameService.Time.Unregister(TimeEventType.NextSecond, UpdateTime);
        }

        private void UpdateTime(ITimeService timeManager)
        {
            // Example: SetData(90 s) at Time.time 10 sets EndTime to 100 s, and at Time.time 40
            // this gives 60 s left. Once the result is negative, the label keeps its last text.
            timeLeft = EndTime - System.TimeSpan.FromSeconds(Time.time);

            if (timeLeft.TotalSeconds >= 0)
            {
                UpdateElement();
            }
        }

        private string GetTimeText()
        {
            return GetTimeText(timeLeft.Days, timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds, timeFormat: timeFormat, suffixFormat: suffixFormat, boldValue: boldValue);
        }

        protected virtual void UpdateElement()
        {
            timeLeftValueLabel.text = GetTimeText();
        }

        /// <summary>
        /// Appends to the given builder without clearing it, so any text already in it becomes part
        /// of the result.
        /// </summary>
        public static string GetTimeText(int? day = null, int? hour = null, int? minute = null, int? second = null, bool addSpaces = true, TimeTextFormat timeFormat = null, TimeTextFormat suffixFormat = null, bool boldValue = false, StringBuilder stringBuilder = null)
        {
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder();
            }

            string format = timeFormat?.TMP_Format;
            string suffix = suffixFormat?.TMP_Format;

            // A template is used only when it is non-empty; a null TimeTextFormat falls back to
            // plain Append.
            bool shouldUseFormat = format.IsNotNullOrEmpty();
            bool shouldUseSuffix = suffix.IsNotNullOrEmpty();

            if(shouldUseFormat && boldValue)
            {
                // Bold wraps the whole value template, size and colour tags included.
                format = "<b>" + format + "</b>";
            }

            // Each larger unit forces every smaller one: day 0, hour 0, minute 5 and second 0 show
            // minutes and seconds, giving 5, the minute suffix, 0 and the second suffix. If every
            // value is null or zero, the result is empty.
            bool showDays = (day != null && day.Value > 0);
            bool showHours = showDays || (hour != null && hour.Value > 0);
            bool showMinutes = showHours || (minute != null && minute.Value > 0);
            bool showSeconds = showMinutes || (second != null && second.Value > 0);
            

            if (showDays)
            {
                if (shouldUseFormat)
                {
                    // The value string is placed at {0} of the size and colour template.
                    stringBuilder.AppendFormat(format, day.ToString());
                }
                else
                {
                    stringBuilder.Append(day.ToString());
                }

                if (shouldUseSuffix)
                {
                    stringBuilder.AppendFormat(suffix, Localization.Get("duration_d"));
                }
                else
                {
                    stringBuilder.Append(Localization.Get("duration_d"));
                }

                // With addSpaces, a space follows every shown unit, including the last, so the
                // text ends with a space.
                if (addSpaces)
                    stringBuilder.Append(" ");
            }

            if (showHours)
            {
                if (shouldUseFormat)
                {
                    stringBuilder.AppendFormat(format, hour.ToString());
                }
                else
                {
                    stringBuilder.Append(hour.ToString());
                }

                if (shouldUseSuffix)
                {
                    stringBuilder.AppendFormat(suffix, Localization.Get("duration_h"));
                }
                else
                {
                    stringBuilder.Append(Localization.Get("duration_h"));
                }

                if (addSpaces)
                    stringBuilder.Append(" ");
            }

            if (showMinutes)
            {
                if (shouldUseFormat)
                {
                    stringBuilder.AppendFormat(format, minute.ToString());
                }
                else
                {
                    stringBuilder.Append(minute.ToString());
                }

                if (shouldUseSuffix)
                {
                    stringBuilder.AppendFormat(suffix, Localization.Get("duration_m"));
                }
                else
                {
                    stringBuilder.Append(Localization.Get("duration_m"));
                }

                if (addSpaces)
                    stringBuilder.Append(" ");
            }

            if (showSeconds)
            {
                if (shouldUseFormat)
                {
                    stringBuilder.AppendFormat(format, second.ToString());
                }
                else
                {
                    stringBuilder.Append(second.ToString());
                }

                if (shouldUseSuffix)
                {
                    stringBuilder.AppendFormat(suffix, Localization.Get("duration_s"));
                }
                else
                {
                    stringBuilder.Append(Localization.Get("duration_s"));
                }
                
                if (addSpaces)
                    stringBuilder.Append(" ");
            }
            
            return stringBuilder.ToString();
        }
    }

    /// <summary>
    /// Serializable so it can be set up in the Inspector on the counter components.
    /// </summary>
    [System.Serializable]
    public class TimeTextFormat
    {
        [SerializeField] private float fontSize;
        [SerializeField] private Color color;

        public float FontSize => fontSize;
        public Color Color => color;
        /// <summary>
        /// Builds a template such as
        /// &lt;size=24&gt;&lt;color=#FF0000&gt;{0}&lt;/color&gt;&lt;/size&gt; for size 24 and pure
        /// red; the doubled braces leave a literal {0} for AppendFormat, and ToHtmlStringRGB drops
        /// alpha.
        /// </summary>
        public string TMP_Format => string.Format("<size={0}><color=#{1}>{{0}}</color></size>", FontSize, ColorUtility.ToHtmlStringRGB(Color));

        public TimeTextFormat(float fontSize, Color color)
        {
            this.fontSize = fontSize;
            this.color = color;
        }
    }
}
