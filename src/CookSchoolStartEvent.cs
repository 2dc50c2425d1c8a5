/*
 * Analytics event for starting a cook school class. Initialize(object) takes an EventData with the
 * class id and builds its keyed data with the game version. Send forwards it with the optional
 * callback that AnalyticsManager uses to set the per-school PlayerPrefs flag. The parameterless
 * Initialize always throws.
 */
using System;

public class CookSchoolStartEvent : AnalyticsEvent, IAnalyticsEvent
{
    internal class EventData
    {
        public int CookSchoolId { internal get; set; }
    }

    private AnalyticsEventData eventData;

    public void Initialize()
    {
        throw new NotSupportedException("CookSchoolStartEvent requires EventData");
    }

    public void Initialize(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        if (!(value is EventData eventData))
        {
            throw new InvalidCastException("Incorrect cast type");
        }

        string gameVersion = VersionCheck.Version;

        // Both services receive the same id and version values under their own key names.
        this.eventData = new AnalyticsEventData
        {
            AnalyticsKey = "CookSchoolStartEvent",
            DeltaDNAKey = "cookSchoolStartEvent",
            Data = new System.Collections.Generic.Dictionary<string[], object[]>
            {
                {new[] { "cook_school_id", "cookSchoolId"}, new object[] { eventData.CookSchoolId } },
                {new[] {"game_version", "gameVersion"}, new object[] { gameVersion } },
            }
        };
    }

    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        SendEvent(eventData, analyticsEventType, callback);
    }
}
