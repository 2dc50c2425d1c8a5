// Token: 0x020000A3 RID: 163
public enum HelpBoxMessageType
{
	// Token: 0x04000509 RID: 1289
	None,
	// Token: 0x0400050A RID: 1290
	Info,
	// Token: 0x0400050B RID: 1291
	Warning,
	// Token: 0x0400050C RID: 1292
	Error
}
