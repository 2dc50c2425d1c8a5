// Token: 0x020000EF RID: 239
public enum FluidType
{
	// Token: 0x040005A1 RID: 1441
	Mixture,
	// Token: 0x040005A2 RID: 1442
	Soup,
	// Token: 0x040005A3 RID: 1443
	Dressing,
	// Token: 0x040005A4 RID: 1444
	Cream,
	// Token: 0x040005A5 RID: 1445
	Dough,
	// Token: 0x040005A6 RID: 1446
	Batter
}
