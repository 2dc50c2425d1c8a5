// Token: 0x02000677 RID: 1655
public interface IDestructible
{
    // Token: 0x060036CB RID: 14027
    void Destruct();
}
