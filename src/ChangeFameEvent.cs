/*
 * Analytics event for a fame level change. Initialize(object) requires an EventData and maps the
 * player's fame, fame level and cooking points, plus the timing, direction and order count from
 * AnalyticsManager, to paired Unity Analytics and DeltaDNA keys. Send passes the result to the
 * base SendEvent. Create<ChangeFameEvent>() without a value always throws.
 */
using System;
using WI;

// Свойства:
// ------ Данные из класса PlayerStats, на момент запуска ивента
// Время с последнего эвента (realtimeSinceStartup текущего - realtimeSinceStartup предыдущего)
// Значение типа Fame (достигнуто/упало)
// Счётчик взятых заказов с последнего ивента изменения уровня Fame

public class ChangeFameEvent : AnalyticsEvent, IAnalyticsEvent
{
    internal class EventData
    {
        /// <summary>
        /// These properties can be set from anywhere but read only within the assembly.
        /// </summary>
        public PlayerStats PlayerStats { internal get; set; }
        public float RealtimeFromLastFameLevelChangeEvent { internal get; set; }
        public bool IsFameIncreased { internal get; set; }
        public int OrdersCountFromLastFameLevelChangeEvent { internal get; set; }
    }
    
    private AnalyticsEventData eventData;
    
    public void Initialize()
    {
        // Throws because the event cannot be built without the PlayerStats and timing values in
        // EventData.
        throw new NotSupportedException("ChangeFameEvent requires EventData");
    }
    public void Initialize(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        // A value of any other type is rejected with InvalidCastException rather than converted.
        if (!(value is EventData eventData))
        {
            throw new InvalidCastException("Incorrect cast type");
        }
        
        string gameVersion = VersionCheck.Version;

        // Each value array holds one item, so GetData uses it for both services, while the key
        // arrays give each service its own name.
        this.eventData = new AnalyticsEventData()
        {
            AnalyticsKey = "ChangeFameEvent",
            DeltaDNAKey = "changeFameEvent",
            Data = new System.Collections.Generic.Dictionary<string[], object[]>()
            {
                {new[] {"player_fame", "playerFame"}, new object[] { eventData.PlayerStats.fame } },
                {new[] {"player_fame_level", "playerFameLevel"}, new object[] { eventData.PlayerStats.fameLevel } },
                {new[] {"player_exp", "playerExp"}, new object[] { eventData.PlayerStats.cookingPoints } },
                {new[] {"player_time_from_last_fame_change_event", "playerTimeFromLastFameChangeEvent"}, new object[] { eventData.RealtimeFromLastFameLevelChangeEvent } },
                {new[] {"player_fame_increased", "playerFameInreased"}, new object[] { eventData.IsFameIncreased} },
                {new[] {"player_orders_count_from_last_fame_level", "playerOrdersCountFromLastFameLevel"}, new object[] { eventData.OrdersCountFromLastFameLevelChangeEvent } },
                {new[] {"game_version", "gameVersion"}, new object[] { gameVersion } },
            }
        };
    }
    
    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        SendEvent(eventData, analyticsEventType, callback);
    }
}
