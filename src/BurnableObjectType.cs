// Token: 0x02000067 RID: 103
public enum BurnableObjectType
{
	// Token: 0x040002DF RID: 735
	Movable,
	// Token: 0x040002E0 RID: 736
	Floor
}
