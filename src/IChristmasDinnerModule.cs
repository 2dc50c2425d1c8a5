// Token: 0x020006FA RID: 1786
public interface IChristmasDinnerModule
{
    // Token: 0x06003A5B RID: 14939
    void Initialize();

    // Token: 0x06003A5C RID: 14940
    void SetDefaultData();
}
