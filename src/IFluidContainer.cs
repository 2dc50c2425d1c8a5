/*
 * Movable, ownable, clickable container for fluids. It reports quantity, mass, density,
 * temperature, maximum volume and goodness type, along with its water surface, bottom collider and
 * heat trigger. Fluid enters through AddFluidToContainer or virtual product hits and leaves
 * through leaks or clearing. Its own heat trigger can be switched on or off.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IFluidContainer : IMovable, IOwnerable, IClickable
{
    float FluidsTemperature { get; }

    float FluidsMaxVolume { get; }

    WaterSurface WaterSurface { get; }

    Collider BottomColliderProperty { get; }

    HeatTrigger OwnHeatTriggerProperty { get; }

    float FluidsQuantity { get; }

    float FluidsMass { get; }

    float FluidsDensity { get; }

    bool IsAnyFluid { get; }

    GoodnesType FluidsGoodnesType { get; }

    ProductPartStats GetFluid();

    void AddFluidToContainer(
        ProductPartStats fluidPPS,
        float fluidQuantity,
        float fluidTemperature);

    void ClearContaierFromFluid();

    /// <summary>
    /// The leak result maps each product's stats to a float amount.
    /// </summary>
    Dictionary<ProductPartStats, float> OnFluidLeak(
        float quantity,
        WaterSurfaceLeakController leakController);

    void OnVirtualProductsHit(
        Dictionary<ProductPartStats, float> virtualProducts,
        float quantity,
        bool containsFluid,
        float temperature);

    void ChangeOwnHeatTriggerActiveState(bool isActive);
}
