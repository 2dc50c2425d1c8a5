// Token: 0x02000022 RID: 34
public enum FireType
{
	// Token: 0x04000192 RID: 402
	Movable,
	// Token: 0x04000193 RID: 403
	Floor
}
