/*
 * Wraps a logged error in an analytics event: the message and stack trace, the game mode and the
 * game version. Initialize(object) must receive an EventData before Send. The parameterless
 * overload throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using LanleTix;

public class HandleLogErrorEvent : AnalyticsEvent, IAnalyticsEvent
{
    internal class EventData
    {
        public string Error { internal get; set; }
        public string Stack { internal get; set; }
        public string GameMode { internal get; set; }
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

        // Error and Stack go through Truncate with 510 before they are stored. GameMode is stored
        // as given. The version is read when Initialize runs.
        eventData = new AnalyticsEventData()
        {
            AnalyticsKey = "HandleLogErrorEvent",
            DeltaDNAKey = "handleLogErrorEvent",

            Data = new Dictionary<string[], object[]>()
            {
                { new string[] { "log_error", "logError" }, new object[] { data.Error.Truncate(510) } },
                { new string[] { "log_stack", "logStack" }, new object[] { data.Stack.Truncate(510) } },
                { new string[] { "game_mode", "gameMode" }, new object[] { data.GameMode } },
                { new string[] { "game_version", "gameVersion" }, new object[] { VersionCheck.Version } }
            }
        };
    }

    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        SendEvent(eventData, analyticsEventType, callback);
    }
}
