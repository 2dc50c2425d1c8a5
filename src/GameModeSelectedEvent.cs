/*
 * Builds one analytics event that carries a game mode ID. Call Initialize(object) with an
 * EventData before Send. The parameterless overload throws, and Send without a prior Initialize
 * hands SendEvent a null eventData.
 */
using System;
using System.Collections.Generic;

public class GameModeSelectedEvent : AnalyticsEvent, IAnalyticsEvent
{
    internal class EventData
    {
        public int GameModeID { internal get; set; }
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

        // Each Data entry is keyed by the same field name in snake_case and camelCase, and maps to
        // the values sent for that field.
        eventData = new AnalyticsEventData()
        {
            AnalyticsKey = "GameStateEvent",
            DeltaDNAKey = "gameStateEvent",

            Data = new Dictionary<string[], object[]>()
            {
                { new string[] { "game_state_id", "gameStateId" }, new object[] { data.GameModeID } }
            }
        };
    }

    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        SendEvent(eventData, analyticsEventType, callback);
    }
}
