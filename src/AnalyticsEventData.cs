using System.Collections.Generic;

// Token: 0x020001E5 RID: 485
public struct AnalyticsEventData
{
	// Token: 0x04000C6F RID: 3183
	public string AnalyticsKey;

	// Token: 0x04000C70 RID: 3184
	public string DeltaDNAKey;

	// Token: 0x04000C71 RID: 3185
	public Dictionary<string[], object[]> Data;
}
