// Token: 0x0200006B RID: 107
public enum FadeInOutStatus
{
	// Token: 0x040002E8 RID: 744
	In,
	// Token: 0x040002E9 RID: 745
	Out,
	// Token: 0x040002EA RID: 746
	InOut,
	// Token: 0x040002EB RID: 747
	In_OutAfterCollision,
	// Token: 0x040002EC RID: 748
	InAfterCollision,
	// Token: 0x040002ED RID: 749
	OutAfterCollision,
	// Token: 0x040002EE RID: 750
	InOutAfterCollision
}
