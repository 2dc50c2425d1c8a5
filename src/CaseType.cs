// Token: 0x02000071 RID: 113
public enum CaseType
{
	// Token: 0x0400032C RID: 812
	None,
	// Token: 0x0400032D RID: 813
	Upper,
	// Token: 0x0400032E RID: 814
	Lower
}
