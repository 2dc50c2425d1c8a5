// Token: 0x020009BC RID: 2492
public enum GameLogicMode
{
	// Token: 0x04002BF1 RID: 11249
	Normal,
	// Token: 0x04002BF2 RID: 11250
	Baking
}
