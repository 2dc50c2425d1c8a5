/*
 * Carries the analytics counters measured since the last fame level change across a save, and
 * pushes them back into the AnalyticsManager singleton when loading. It has no pre-save work and
 * provides no binary payload.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class AnalyticsSave : ISavePack {

    public float RealtimeFromLastFameLevelChangeEvent;
    public float LastRealtimeFromLastFameLevelChangeEvent;
    public int OrdersCountFromLastFameLevelChangeEvent;

    public void AfterLoad()
    {
        Singleton<AnalyticsManager>.Me.RealtimeFromLastFameLevelChangeEvent = RealtimeFromLastFameLevelChangeEvent;
        // The saved timestamp is added and then subtracted, so it cancels out and the manager
        // receives the current Time.realtimeSinceStartup of the running session.
        Singleton<AnalyticsManager>.Me.LastRealtimeFromLastFameLevelChangeEvent = LastRealtimeFromLastFameLevelChangeEvent + (Time.realtimeSinceStartup - LastRealtimeFromLastFameLevelChangeEvent);
        Singleton<AnalyticsManager>.Me.OrdersCountFromLastFameLevelChangeEvent = OrdersCountFromLastFameLevelChangeEvent;
    }

    public void BeforeSave()
    {
    }
    public bool BinaryData(out int id, out byte[] data)
    {
        data = null;
        id = int.MinValue;
        return false;
    }

    public void DeserializeBinary(Dictionary<int, byte[]> data)
    {
    }
}
