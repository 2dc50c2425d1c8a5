using UnityEngine;

// Token: 0x020000DE RID: 222
public interface IAudioOperationHandle
{
    // Token: 0x170001DD RID: 477
    // (get) Token: 0x06000507 RID: 1287
    bool Completed { get; }

    // Token: 0x170001DE RID: 478
    // (get) Token: 0x06000508 RID: 1288
    float Progress { get; }
}
