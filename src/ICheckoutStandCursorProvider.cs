// Token: 0x020000F6 RID: 246
public interface ICheckoutStandCursorProvider
{
    // Token: 0x170001E8 RID: 488
    // (get) Token: 0x06000584 RID: 1412
    bool CanBeginLaunch { get; }
}
