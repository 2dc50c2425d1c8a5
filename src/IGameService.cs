using Initialization;
// Token: 0x02000093 RID: 147
public interface IGameService : IInitializable
{
    // Token: 0x0400044B RID: 1099
    ITimeService Time { get; }

    // Token: 0x0400044C RID: 1100
    IDayFlowService DayFlow { get; }
}
