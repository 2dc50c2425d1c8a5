/*
 * Analytics event for finishing a cook school class. Initialize(object) requires an EventData with
 * the class id and the elapsed seconds computed by AnalyticsManager, and builds the keyed data
 * with the game version. Send forwards it to SendEvent; the parameterless Initialize always
 * throws.
 */
using System;

public class CookSchoolEndEvent : AnalyticsEvent, IAnalyticsEvent
{
    internal class EventData
    {
        public int CookSchoolId { internal get; set; }
        /// <summary>
        /// Seconds between the recorded start time and the end of the class, both from
        /// realtimeSinceStartup.
        /// </summary>
        public float CookSchoolTime { internal get; set; }
    }

    private AnalyticsEventData eventData;

    public void Initialize()
    {
        throw new NotSupportedException("CookSchoolEndEvent requires EventData");
    }
    public void Initialize(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // Null and wrong-type values throw, so callers must pass this nested EventData.
        if (!(value is EventData eventData))
        {
            throw new InvalidCastException("Incorrect cast type");
        }

        string gameVersion = VersionCheck.Version;

        this.eventData = new AnalyticsEventData
        {
            AnalyticsKey = "CookSchoolEndEvent",
            DeltaDNAKey = "cookSchoolEndEvent",
            Data = new System.Collections.Generic.Dictionary<string[], object[]>
            {
                {new[] { "cook_school_id", "cookSchoolId"}, new object[] { eventData.CookSchoolId } },
                {new[] { "cook_school_time", "cookSchoolTime"}, new object[] { eventData.CookSchoolTime } },
                {new[] {"game_version", "gameVersion"}, new object[] { gameVersion } },
            }
        };
    }

    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        SendEvent(eventData, analyticsEventType, callback);
    }
}
