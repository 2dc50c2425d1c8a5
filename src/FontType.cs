// Token: 0x02000058 RID: 88
public enum FontType
{
	// Token: 0x04000274 RID: 628
	None,
	// Token: 0x04000275 RID: 629
	Sans,
	// Token: 0x04000276 RID: 630
	SansBold,
	// Token: 0x04000277 RID: 631
	SansItalic,
	// Token: 0x04000278 RID: 632
	SansBoldItalic,
	// Token: 0x04000279 RID: 633
	SansSemiBold,
	// Token: 0x0400027A RID: 634
	SansSemiBoldItalic,
	// Token: 0x0400027B RID: 635
	SansSuperBold,
	// Token: 0x0400027C RID: 636
	SansSuperBoldItalic,
	// Token: 0x0400027D RID: 637
	SansMedium,
	// Token: 0x0400027E RID: 638
	Serif = 11,
	// Token: 0x0400027F RID: 639
	SerifBold,
	// Token: 0x04000280 RID: 640
	SerifItalic,
	// Token: 0x04000281 RID: 641
	SerifBoldItalic,
	// Token: 0x04000282 RID: 642
	SerifSemiBold,
	// Token: 0x04000283 RID: 643
	SerifSemiBoldItalic,
	// Token: 0x04000284 RID: 644
	SerifSuperBold,
	// Token: 0x04000285 RID: 645
	SerifSuperBoldItalic,
	// Token: 0x04000286 RID: 646
	SerifMedium,
	Auto,
	UNASSIGNED
}
