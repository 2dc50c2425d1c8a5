using System;

// Token: 0x020000FF RID: 255
public interface IDisableOnDestruction
{
    // Token: 0x060005FC RID: 1532
    void Unlock();

    // Token: 0x060005FD RID: 1533
    void LockAndSwitchOff();

    // Token: 0x1400004C RID: 76
    // (add) Token: 0x060005FE RID: 1534
    // (remove) Token: 0x060005FF RID: 1535
    event Action OnSwitchOn;

    // Token: 0x14000050 RID: 80
    // (add) Token: 0x06000600 RID: 1536
    // (remove) Token: 0x06000601 RID: 1537
    event Action OnSwitchOff;
}
