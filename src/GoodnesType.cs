// Token: 0x0200099C RID: 2460
public enum GoodnesType
{
	// Token: 0x04002AC7 RID: 10951
	ThermalBoiling,
	// Token: 0x04002AC8 RID: 10952
	ThermalFrying,
	// Token: 0x04002AC9 RID: 10953
	ThermalBaking,
	// Token: 0x04002ACA RID: 10954
	ThermalMicrowave,
	// Token: 0x04002ACB RID: 10955
	ThermalDeepFrying,
	// Token: 0x04002ACC RID: 10956
	ThermalGrilled
}
