// Token: 0x020007F8 RID: 2040
public enum BrushType
{
	// Token: 0x04003574 RID: 13684
	Draw,
	// Token: 0x04003575 RID: 13685
	Clear,
	MopBrush,
	Water,
	MapaPasta
}
