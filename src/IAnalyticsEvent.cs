/*
 * Analytics event: initialize, optionally with a value, then send, by default to all backends.
 */
using System;

public interface IAnalyticsEvent
{
    void Initialize();

    void Initialize(object value);

    void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All,
        Action callback = null);
}
