// Token: 0x020009F5 RID: 2549
public enum GUIPauseMenuButtonType
{
	// Token: 0x04002DB3 RID: 11699
	None,
	// Token: 0x04002DB4 RID: 11700
	Continue,
	// Token: 0x04002DB5 RID: 11701
	LoadTutorial,
	// Token: 0x04002DB6 RID: 11702
	PelneLorTutorial,
	// Token: 0x04002DB7 RID: 11703
	SaveGame,
	// Token: 0x04002DB8 RID: 11704
	LoadGame,
	// Token: 0x04002DB9 RID: 11705
	Settings,
	// Token: 0x04002DBA RID: 11706
	BackToMenu,
	// Token: 0x04002DBB RID: 11707
	BackToGameModes,
	// Token: 0x04002DBC RID: 11708
	Restart,
	// Token: 0x04002DBD RID: 11709
	BakingTutorial
}
