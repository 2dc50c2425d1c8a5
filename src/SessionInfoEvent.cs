/*
 * Reports session play time as an analytics event. It carries total time since startup and the
 * sandbox and career mode times passed in EventData, plus the game version. Call
 * Initialize(object) with an EventData before Send. The parameterless overload throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SessionInfoEvent : AnalyticsEvent, IAnalyticsEvent
{
    internal class EventData
    {
        public float SandboxModeSessionTime { internal get; set; }
        public float CareerModeSessionTime { internal get; set; }
    }

    private AnalyticsEventData eventData;

    public void Initialize()
    {
        throw new NotSupportedException();
    }

    public void Initialize(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException("value");
        }

        EventData data = value as EventData
            ?? throw new InvalidCastException("Incorrect cast type");
            
        // Each time entry sends ConvertToTimeInterval's result, called with 300, first and the raw
        // seconds second. The total is read from Time.realtimeSinceStartup when Initialize runs,
        // so a later Send still reports the length up to that moment.
        eventData = new AnalyticsEventData()
        {
            AnalyticsKey = "SessionInfoEvent",
            DeltaDNAKey = "sessionInfoEvent",
            Data = new Dictionary<string[], object[]>()
            {
                { new string[] { "session_time", "sessionTime" }, new object[] { ConvertToTimeInterval(Time.realtimeSinceStartup, 300), Time.realtimeSinceStartup } },
                { new string[] { "sandbox_session_time", "sandboxSessionTime" }, new object[] { ConvertToTimeInterval(data.SandboxModeSessionTime, 300), data.SandboxModeSessionTime } },
                { new string[] { "career_session_time", "careerSessionTime" }, new object[] { ConvertToTimeInterval(data.CareerModeSessionTime, 300), data.CareerModeSessionTime } },

                { new string[] { "game_version", "gameVersion" }, new object[] { VersionCheck.Version } }
            }
        };
    }

    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        SendEvent(eventData, analyticsEventType, callback);
    }
}
