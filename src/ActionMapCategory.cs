using System;

// Token: 0x0200003A RID: 58
[Serializable]
public struct ActionMapCategory
{
	// Token: 0x04000264 RID: 612
	public string ActionName;

	// Token: 0x04000265 RID: 613
	public string CategoryName;
}
