using System;

// Token: 0x0200005D RID: 93
[Flags]
public enum GridGizmosDebugMode
{
	// Token: 0x04000291 RID: 657
	WalkableGrid = 1,
	// Token: 0x04000292 RID: 658
	UnwalkableGrid = 2,
	// Token: 0x04000293 RID: 659
	Weights = 4
}
