// Token: 0x0200008D RID: 141
public enum BakeryRankingTier
{
	// Token: 0x0400041A RID: 1050
	Tier1,
	// Token: 0x0400041B RID: 1051
	Tier2,
	// Token: 0x0400041C RID: 1052
	Tier3,
	// Token: 0x0400041D RID: 1053
	Tier4
}
