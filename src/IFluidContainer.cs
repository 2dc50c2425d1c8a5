using System.Collections.Generic;
using UnityEngine;

// Token: 0x020000F3 RID: 243
public interface IFluidContainer : IMovable, IOwnerable, IClickable
{
    // Token: 0x170001E2 RID: 482
    // (get) Token: 0x06000569 RID: 1385
    float FluidsTemperature { get; }

    // Token: 0x170001E3 RID: 483
    // (get) Token: 0x0600056A RID: 1386
    float FluidsMaxVolume { get; }

    // Token: 0x170001E4 RID: 484
    // (get) Token: 0x0600056B RID: 1387
    WaterSurface WaterSurface { get; }

    // Token: 0x170001E5 RID: 485
    // (get) Token: 0x0600056C RID: 1388
    Collider BottomColliderProperty { get; }

    // Token: 0x170001E6 RID: 486
    // (get) Token: 0x0600056D RID: 1389
    HeatTrigger OwnHeatTriggerProperty { get; }

    // Token: 0x170001E7 RID: 487
    // (get) Token: 0x0600056E RID: 1390
    float FluidsQuantity { get; }

    /// <summary>
    /// These fluid properties are get-only. Callers change fluid contents only through
    /// AddFluidToContainer, ClearContaierFromFluid and OnFluidLeak.
    /// </summary>
    float FluidsMass { get; }

    float FluidsDensity { get; }

    bool IsAnyFluid { get; }

    /// <summary>
    /// The value is always one of the thermal kinds listed in GoodnesType.
    /// </summary>
    GoodnesType FluidsGoodnesType { get; }

    // Token: 0x0600056F RID: 1391
    ProductPartStats GetFluid();

    // Token: 0x06000570 RID: 1392
    void AddFluidToContainer(
        ProductPartStats fluidPPS,
        float fluidQuantity,
        float fluidTemperature);

    // Token: 0x06000571 RID: 1393
    void ClearContaierFromFluid();

    // Token: 0x06000572 RID: 1394
    Dictionary<ProductPartStats, float> OnFluidLeak(
        float quantity,
        WaterSurfaceLeakController leakController);

    // Token: 0x06000573 RID: 1395
    void OnVirtualProductsHit(
        Dictionary<ProductPartStats, float> virtualProducts,
        float quantity,
        bool containsFluid,
        float temperature);

    // Token: 0x06000574 RID: 1396
    void ChangeOwnHeatTriggerActiveState(bool isActive);
}
