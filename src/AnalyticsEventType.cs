/// <summary>
/// Chooses which analytics backend an event goes to, or all of them.
/// </summary>
public enum AnalyticsEventType
{
	UnityAnalytics,
	DeltaDNA,
	All
}
