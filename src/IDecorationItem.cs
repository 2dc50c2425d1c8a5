using System.Collections.Generic;
using UnityEngine;

// Token: 0x0200022A RID: 554
public interface IDecorationItem
{
    // Token: 0x17000384 RID: 900
    // (get) Token: 0x06000D0B RID: 3339
    List<Collider> ColliderCopies { get; }

    // Token: 0x06000D0D RID: 3341
    Dictionary<string, float> GetHashtags(bool incluldeBinary);

    // Token: 0x17000385 RID: 901
    // (get) Token: 0x06000D0E RID: 3342
    // (set) Token: 0x06000D0F RID: 3343
    int AttachedMovableGlobalID { get; set; }

    // Token: 0x17000386 RID: 902
    // (get) Token: 0x06000D10 RID: 3344
    bool IsAttachedToMovable { get; }

    // Token: 0x17000387 RID: 903
    // (get) Token: 0x06000D12 RID: 3346
    GameObject gameObject { get; }

    // Token: 0x17000388 RID: 904
    // (get) Token: 0x06000D13 RID: 3347
    float AttachPointUpwardOffset { get; }

    // Token: 0x17000389 RID: 905
    // (get) Token: 0x06000D14 RID: 3348
    bool UsePivotAsAttachPoint { get; }

    // Token: 0x1700038A RID: 906
    // (get) Token: 0x06000D15 RID: 3349
    CollisionPredictionController collisionPredictionController { get; }
}
