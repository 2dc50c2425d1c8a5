// Token: 0x020000AB RID: 171
public enum DayTimeType
{
	// Token: 0x0400051E RID: 1310
	Preparation,
	// Token: 0x0400051F RID: 1311
	Serve,
	// Token: 0x04000520 RID: 1312
	Clean,
	// Token: 0x04000521 RID: 1313
	EndDay
}
