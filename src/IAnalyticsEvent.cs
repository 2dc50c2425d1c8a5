using System;

// Token: 0x020001EA RID: 490
public interface IAnalyticsEvent
{
    // Token: 0x06000705 RID: 1797
    void Initialize();

    // Token: 0x06000706 RID: 1798
    void Initialize(object value);

    // Token: 0x06000707 RID: 1799
    void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All,
        Action callback = null);
}
