/*
 * Builds and sends analytics events. Create makes the concrete event with Activator and calls its
 * Initialize overload, and the subclass later passes its AnalyticsEventData to SendEvent.
 * SendEvent sends to Unity Analytics, DeltaDNA or both, depending on which services are active on
 * AnalyticsManager and which target was requested. GetData picks each service's key and value from
 * the paired arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Analytics;
using LanleTix;

/// <summary>
/// EventData with fields:
///     AnalyticsKey -> for event in Unity Analytics
///     DeltaDNAKey -> for event in DeltaDNA
///     Data -> string[] { Unity Analytics key, DeltaDNA key } mapped to object[] { Unity Analytics value, DeltaDNA value }
/// </summary>

public abstract class AnalyticsEvent
{
    public static T Create<T>() where T : IAnalyticsEvent
    {
        var analyticsEvent = GetEventInstance<T>();
        analyticsEvent.Initialize();
        return analyticsEvent;
    }

    public static T Create<T>(object value) where T : IAnalyticsEvent
    {
        var analyticsEvent = GetEventInstance<T>();
        analyticsEvent.Initialize(value);
        return analyticsEvent;
    }

    private static T GetEventInstance<T>() where T : IAnalyticsEvent
    {
        // T needs a public parameterless constructor.
        return System.Activator.CreateInstance<T>();
    }

    protected void SendEvent(AnalyticsEventData eventData, AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        if(LanleTix.Singleton<AnalyticsManager>.Me.IsNull())
        {
            return; 
        }

        var unityAnalyticsActive = LanleTix.Singleton<AnalyticsManager>.Me.UnityAnalyticsActive;
        var adepptActive = LanleTix.Singleton<AnalyticsManager>.Me.DeltaDNAActive;

        if (unityAnalyticsActive)
        {
            if (analyticsEventType == AnalyticsEventType.UnityAnalytics || analyticsEventType == AnalyticsEventType.All)
            {
                Dictionary<string, object> data = GetData(eventData, AnalyticsEventType.UnityAnalytics);

                if (string.IsNullOrEmpty(eventData.AnalyticsKey))
                {
                    Debug.LogError("Cannot set custom event name to an empty or null string, early return");
                    // This return also skips the DeltaDNA send below, even when DeltaDNA is
                    // active.
                    return;
                }
                
                if (Analytics.CustomEvent(eventData.AnalyticsKey, data) == AnalyticsResult.Ok)
                {
                    // The callback runs only when Unity Analytics accepts the event; a
                    // DeltaDNA-only send never invokes it.
                    callback?.Invoke();
                }
            }
        }

        if (adepptActive)
        {
            if (analyticsEventType == AnalyticsEventType.DeltaDNA || analyticsEventType == AnalyticsEventType.All)
            {
                SendDeltaDNAEvent(eventData);
            }
        }
    }

    private Dictionary<string, object> GetData(AnalyticsEventData eventData, AnalyticsEventType eventType)
    {
        Dictionary<string[], object[]> rawData = eventData.Data;
        Dictionary<string, object> _data = new Dictionary<string, object>();
        
        if (rawData == null || !rawData.Any())
        {
            return _data;
        }

        foreach (KeyValuePair<string[], object[]> rawDataEntry in rawData)
        {
            string key = string.Empty;
            object value = null;

            if (eventType == AnalyticsEventType.UnityAnalytics)
            {
                key = rawDataEntry.Key[0];
                value = rawDataEntry.Value[0];
            }
            else
            {
                // Index 1 is used when present, otherwise index 0. For key
                // {"player_fame","playerFame"} and value {fame}, Unity gets player_fame=fame and
                // DeltaDNA gets playerFame=fame from the single value.
                key = rawDataEntry.Key.Length > 1 ? rawDataEntry.Key[1] : rawDataEntry.Key[0];
                value = rawDataEntry.Value.Length > 1 ? rawDataEntry.Value[1] : rawDataEntry.Value[0];
            }

            // Dictionary.Add throws if two entries resolve to the same key for this service.
            _data.Add(key, value);
        }

        return _data;
    }

    private void SendDeltaDNAEvent(AnalyticsEventData eventData)
    {
        var _event = new GameEvent(eventData.DeltaDNAKey);
        
        foreach (var eventParam in GetData(eventData, AnalyticsEventType.DeltaDNA))
        {
            _event.AddParam(eventParam.Key, eventParam.Value);
        }
        
        if (DDNA.Instance != null) DDNA.Instance.RecordEvent(_event);
    }
    
    protected int ConvertToTimeInterval(float time, int aliquot)
    {
        // Rounds time up to a whole number of aliquot-second buckets, then multiplies by
        // aliquot/60 in integer division. Time 130 with aliquot 300 gives ceil(0.43)=1 times 5, so
        // 5; with aliquot 60 it gives ceil(2.17)=3 times 1, so 3. Any aliquot below 60 makes the
        // factor 0.
        return (int)Mathf.Ceil(time / aliquot) * (aliquot / 60) ;
    }
}
