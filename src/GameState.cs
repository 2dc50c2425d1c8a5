using System;

// Token: 0x020000BB RID: 187
[Flags]
public enum GameState
{
	// Token: 0x04000637 RID: 1591
	Menu = 0,
	None = 0,
	// Token: 0x04000638 RID: 1592
	Sandbox = 1,
	// Token: 0x04000639 RID: 1593
	Career = 2,
	// Token: 0x0400063A RID: 1594
	CookingSchool = 5,
	// Token: 0x0400063B RID: 1595
	EmptyGame = 8,
	// Token: 0x0400063C RID: 1596
	PelneLor = 0x11,
	// Token: 0x0400063D RID: 1597
	Leaderboards = 0x21,
	// Token: 0x0400063E RID: 1598
	ChristmasDinner = 0x41,
	// Token: 0x0400063F RID: 1599
	SuperhotMode = 0x81,
	// Token: 0x04000640 RID: 1600
	Baking = 0x100,
	// Token: 0x04000641 RID: 1601
	BakingSandbox = 0x101,
	// Token: 0x04000642 RID: 1602
	Pizza = 0x200,
	// Token: 0x04000643 RID: 1603
	PizzaSandbox = 0x201,
	// Token: 0x04000644 RID: 1604
	Shelter = 0x400,
	// Token: 0x04000645 RID: 1605
	ShelterSandbox = 0x401,
	// Token: 0x04000646 RID: 1606
	Sushi = 0x800,
	// Token: 0x04000647 RID: 1607
	SushiSandbox = 0x801
}
