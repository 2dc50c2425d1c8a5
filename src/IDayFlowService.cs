using System;
using Initialization;

// Token: 0x02000103 RID: 259
public interface IDayFlowService : IInitializable
{
    // Token: 0x1400004D RID: 77
    // (add) Token: 0x06000612 RID: 1554
    // (remove) Token: 0x06000613 RID: 1555
    event Action DayStarted;

    // Token: 0x1400004E RID: 78
    // (add) Token: 0x06000614 RID: 1556
    // (remove) Token: 0x06000615 RID: 1557
    event Action StartDayEndingProcess;

    // Token: 0x1400004F RID: 79
    // (add) Token: 0x06000616 RID: 1558
    // (remove) Token: 0x06000617 RID: 1559
    event Action DayEnded;

    // Token: 0x170001EA RID: 490
    // (get) Token: 0x06000618 RID: 1560
    bool DuringNextDayCoroutine { get; }

    // Token: 0x06000619 RID: 1561
    void PrepareDay();

    // Token: 0x0600061A RID: 1562
    void StartDay();

    // Token: 0x0600061B RID: 1563
    void EndDay();
}
