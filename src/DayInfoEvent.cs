/*
 * Analytics event sent when a new day starts. The parameterless Initialize reads
 * PlayerStats.Me.LastDay and records its day number, order counts, fame, distance, experience and
 * cash, and Send forwards that data to SendEvent. It is sent under the PlayerInfoEvent keys.
 * Initialize(object) always throws, so the event must be created without a value.
 */
using System;
using UnityEngine;
using WI;

public class DayInfoEvent : AnalyticsEvent, IAnalyticsEvent
{
    private AnalyticsEventData eventData;
    
    public void Initialize()
    {
        var lastDayStats = PlayerStats.Me.LastDay;

        // When LastDay is null, the error is logged and eventData stays unset for the later Send.
        if (lastDayStats == null)
        {
            Debug.LogError("LastDay returns null, early returning");
            return;
        }

        string gameVersion = VersionCheck.Version;

        // Every value is read from the same LastDay object, so all fields describe one day.
        this.eventData = new AnalyticsEventData()
        {
            AnalyticsKey = "PlayerInfoEvent",
            DeltaDNAKey = "playerInfoEvent",
            Data = new System.Collections.Generic.Dictionary<string[], object[]>()
            {
                {new[] { "player_day_number", "playerDayNumber"}, new object[] { lastDayStats.dayNum } },
                {new[] { "player_orders_received", "playerOrdersReceived"}, new object[] { lastDayStats.ordersReceived } },
                {new[] { "player_orders_finished", "playerOrdersFinished"}, new object[] { lastDayStats.ordersFinished } },
                {new[] { "player_daily_fame", "playerDailyFame"}, new object[] { lastDayStats.dailyFame } },
                {new[] { "player_entire_fame", "playerEntireFame"}, new object[] { lastDayStats.entireFame } },
                {new[] { "player_daily_distance", "playerDailyDistance"}, new object[] { lastDayStats.dailyDistance } },
                {new[] { "player_daily_experience", "playerDailyExperience"}, new object[] { lastDayStats.dailyCP } },
                {new[] { "player_entire_cash", "playerEntrieCash"}, new object[] { lastDayStats.entireCash } },
                {new[] {"game_version", "gameVersion"}, new object[] { gameVersion } },
            }
        };
    }

    public void Initialize(object value)
    {
        throw new NotSupportedException("DayInfoEvent takes no EventData");
    }

    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        SendEvent(eventData, analyticsEventType, callback);
    }
}
