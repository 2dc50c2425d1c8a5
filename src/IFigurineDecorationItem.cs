// Token: 0x020005F2 RID: 1522
public interface IFigurineDecorationItem : IDecorationItem
{
    // Token: 0x17000398 RID: 920
    // (get) Token: 0x0600319E RID: 12702
    int ID { get; }
}
