// Token: 0x020000FC RID: 252
public interface IIgnoreRaycast
{
    // Token: 0x060005BA RID: 1466
    bool CanMakeExceptionForIgnoreRaycast();
}
