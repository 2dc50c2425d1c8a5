/*
 * One analytics event: two key strings plus data keyed by string arrays.
 */
using System.Collections.Generic;

public struct AnalyticsEventData
{
	public string AnalyticsKey;

	public string DeltaDNAKey;

	public Dictionary<string[], object[]> Data;
}
