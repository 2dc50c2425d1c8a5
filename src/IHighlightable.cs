// Token: 0x020000FA RID: 250
public interface IHighlightable
{
    // Token: 0x060005B2 RID: 1458
    void Highlight(bool on);
}
