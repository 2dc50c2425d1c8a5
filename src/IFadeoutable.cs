// Token: 0x020005EE RID: 1518
internal interface IFadeoutable
{
    // Token: 0x0600318A RID: 12682
    void FadeOut();
}
