// Token: 0x020001EB RID: 491
public enum AnalyticsEventType
{
	// Token: 0x04000CB5 RID: 3253
	UnityAnalytics,
	// Token: 0x04000CB6 RID: 3254
	DeltaDNA,
	// Token: 0x04000CB7 RID: 3255
	All
}
