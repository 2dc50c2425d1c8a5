// Token: 0x020009D1 RID: 2513
public enum GravityState
{
	// Token: 0x04002C35 RID: 11317
	Gravity,
	// Token: 0x04002C36 RID: 11318
	NoGravity
}
