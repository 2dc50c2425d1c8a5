/*
 * Pours liquid from an endless fluid source into a container until the container holds its
 * configured amount. ExecuteContext reads timing and pose settings, works out a tilted pose that
 * puts the source's pour point above the container's spawn point, then tweens the source there.
 * When the rotation tween ends, it recomputes the missing amount and streams it in. The strategy
 * marks itself initialized only after pouring ends, or at once if nothing is missing.
 */
using DG.Tweening;
using System;
using UnityEngine;

using LanleTix;
using Sushi;

[Serializable]
public class SushiPourLiquidStrategy : BaseContextStrategy
{
    private InfiniteFluidProduct infiniteFluidProduct;
    private Container container;

    public float Context_MoveTime { get; set; }
    public float Context_PitchRotation { get; set; }
    public float Context_OffsetAboveContainer { get; set; }

    /// <summary>
    /// Pouring is allowed only when the source has fluid left and the container still lacks some.
    /// </summary>
    public static bool CanExecute(InfiniteFluidProduct liquidSource, Container container)
    {
        var fluidQuantity = liquidSource.Quantity;
        var quantityToPour = GetQuantityToPourIn(container);

        return fluidQuantity > 0 && quantityToPour > 0;
    }

    /// <summary>
    /// The amount missing up to the container's target, never below zero. E.g. target 50 with 30
    /// present gives 20, and 60 present gives 0. Containers without the setup component always give
    /// 0.
    /// </summary>
    private static float GetQuantityToPourIn(Container container)
    {
        if (!container.TryGetComponent(out SushiPourStrategyContainerData containerSetup))
            return 0f;

        return Mathf.Max(containerSetup.QuantityToKeepInContainer - container.FluidsQuantity, 0);
    }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_MoveTime                = GetFloatPropertyValue(Strategy, "Context_MoveTime");
        Context_OffsetAboveContainer    = GetFloatPropertyValue(Strategy, "Context_OffsetAboveContainer");
        Context_PitchRotation           = GetFloatPropertyValue(Strategy, "Context_PitchRotation");

        infiniteFluidProduct    = srcData.GetComponent<InfiniteFluidProduct>();
        container               = destData.GetComponent<Container>();

        var (position, rotation) = GetProductTargetSetup();

        ExecutePouring(position, rotation);

        return this;
    }

    private void ExecutePouring(Vector3 position, Quaternion rotation)
    {
        infiniteFluidProduct.transform.DOMove(position, Context_MoveTime);
        // Move and rotation share one duration, so the completion callback is attached to the
        // rotation tween alone.
        infiniteFluidProduct.transform.DORotate(rotation.eulerAngles, Context_MoveTime)
            .OnComplete(() =>
            {
                // Recomputed here rather than taken from the start, since the container may have
                // changed while the tween ran.
                var quantity = GetQuantityToPourIn(container);

                if(quantity > 0)
                {
                    infiniteFluidProduct.StartAddAmount(infiniteFluidProduct.quantityPerSphere, quantity, () =>
                    {
                        infiniteFluidProduct.virtualProductTransporter.StopCurrentParticle();
                        Initialize(true);
                    });
                }
                else
                {
                    Initialize(true);
                }
            });
    }

    private (Vector3, Quaternion) GetProductTargetSetup()
    {
        // Faces the source along the camera's right axis flattened to the horizontal plane, then
        // tilts it by the configured pitch about its own x axis.
        var rotation        = Quaternion.LookRotation(FpsCamera.Me.normalCamera.transform.right.With(y: 0f)) * Quaternion.Euler(Context_PitchRotation, 0f, 0f);
        var pourPoint       = container.MainSpawnPoint.transform.position + Vector3.up * Context_OffsetAboveContainer;

        return (GetProductPositionForPourPositionWithRotation(pourPoint, rotation), rotation);
    }

    /// <summary>
    /// Solves for the product position that puts partSpawnPoint on pourPoint under the new
    /// rotation. The spawn point's local offset is rotated, and its negation is added to pourPoint.
    /// E.g. with an identity rotation, a product at the origin and a local offset of (0, 0, 0.2),
    /// the result is pourPoint − (0, 0, 0.2).
    /// </summary>
    private Vector3 GetProductPositionForPourPositionWithRotation(Vector3 pourPoint, Quaternion rotation)
    {
        var productTransform    = infiniteFluidProduct.transform;
        var productPosition     = productTransform.position;

        var productRotation     = Matrix4x4.TRS(productPosition, rotation, Vector3.one);

        var partPosition_World  = infiniteFluidProduct.partSpawnPoint.position;
        var partPosition_Lc     = productTransform.InverseTransformPoint(partPosition_World);
        var partPositionRotated = productRotation.MultiplyPoint(partPosition_Lc);

        var positionOffset      = productPosition - partPositionRotated;

        return pourPoint + positionOffset;
    }
}
