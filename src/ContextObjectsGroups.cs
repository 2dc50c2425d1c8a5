// Token: 0x02000A2F RID: 2607
public enum ContextObjectsGroups
{
	// Token: 0x0400301A RID: 12314
	Products = 1,
	// Token: 0x0400301B RID: 12315
	Stands = 2,
	// Token: 0x0400301C RID: 12316
	Dummy = 4,
	// Token: 0x0400301D RID: 12317
	Tools = 8,
	// Token: 0x0400301E RID: 12318
	Containers = 0x10,
	// Token: 0x0400301F RID: 12319
	Infinity = 0x20,
	// Token: 0x04003020 RID: 12320
	Cakes = 0x40,
	// Token: 0x04003021 RID: 12321
	MovableOnlyContainers = 0x80,
	// Token: 0x04003022 RID: 12322
	SushiProductParts = 0x100,
	// Token: 0x04003023 RID: 12323
	SushiMakiProductParts = 0x200
}
