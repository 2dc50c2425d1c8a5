/*
 * Lets the player tilt a source fluid container over a dyeable target with a click, pour a bounded
 * amount of colour into it, then tilt back. ExecuteContext reads the angles, tween time and pour
 * amount, records the source's current pose and precomputes the tilted pose. Update starts the
 * tilt on a click, and the tilt's completion runs HandleMoveComplete. That method pours, applies
 * colour and hashtags, and tweens back to the recorded pose. isDuringTilting is the shared guard:
 * Tilt sets it, and it is cleared only when the return tween ends or there is nothing to pour.
 */
using System;
using Baking;
using DG.Tweening;
using UnityEngine;
using LanleTix;

public class BakingDyeableObjectColorStrategy : BaseContextStrategy
{
    private Vector3 startPosition;
    private Vector3 endPosition;
    private Quaternion startRotation;
    private Quaternion endRotation;
    /// <summary>
    /// True from the start of a tilt until the return tilt ends or the pour is skipped; while true,
    /// clicks in Update are ignored.
    /// </summary>
    private bool isDuringTilting;

    public float Context_AngleY { get; set; }
    public float Context_AngleZ { get; set; }
    public float Context_AnimationTime { get; set; }
    public float Context_ColorFluidPourMilliliters { get; set; }

    private InfiniteProduct InfiniteProduct { get; set; }
    private IDyeable DyeableObject { get; set; }
    private IHashtagsAddable hashtagsAddable { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_AngleY = GetFloatPropertyValue(strategy, "Context_AngleY");
        Context_AngleZ = GetFloatPropertyValue(strategy, "Context_AngleZ");
        Context_AnimationTime = GetFloatPropertyValue(strategy, "Context_AnimationTime");
        Context_ColorFluidPourMilliliters = GetFloatPropertyValue(strategy, "Context_ColorFluidPourMilliliters");

        InfiniteProduct = SrcData.GetComponent<InfiniteProduct>();
        DyeableObject = DestData.GetComponent<IDyeable>();
        hashtagsAddable = DestData.GetComponent<IHashtagsAddable>();

        // Captured before any tilt so the return tween can go back to this position and rotation.
        startPosition = SrcData.transform.position;
        startRotation = SrcData.transform.localRotation;

        // The configured angles are added to the source's Euler angles.
        Vector3 startEuler = startRotation.eulerAngles;
        // Example: a source at Euler (0, 90, 0) with AngleY 0 and AngleZ 45 gets (0, 90, 45); X is
        // never changed.
        endRotation = Quaternion.Euler(startEuler.x, startEuler.y + Context_AngleY, startEuler.z + Context_AngleZ);
        // The tilted position is the destination's start point for this source type, shifted so
        // the part spawn point sits near it under the new rotation.
        endPosition = GetDestinationTransformSetup(destData.GetStartPosition(srcData.Type).position, endRotation);

        Initialize(false);

        return this;
    }

    protected override void Update()
    {
        if (!CanExecuteContext()) return;

        // A tilt starts only on a fresh left-click press while no tilt-and-pour sequence is
        // running.
        if (!isDuringTilting && Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_tilt_dye"))
        {
            Tilt(endPosition, endRotation, HandleMoveComplete);
        }
    }

    /// <summary>
    /// Takes the offset from the spawn point to the product's origin, rotates it by the target
    /// rotation and adds it to the destination; e.g. an offset of (0, 0.1, 0) under a 90° Z
    /// rotation becomes (-0.1, 0, 0).
    /// </summary>
    private Vector3 GetDestinationTransformSetup(Vector3 destinationPosition, Quaternion rotation)
    {
        // Obliczamy wektor do punktu krytycznego w lokalnych współrzędnych obiektu
        Vector3 sphereGlobalPosition = InfiniteProduct.partSpawnPoint.position;
        Vector3 localCriticalPointPosition = InfiniteProduct.transform.position - sphereGlobalPosition;

        // Obliczamy nową pozycję obiektu, uwzględniając punkt krytyczny
        Vector3 offsetPosition = rotation * localCriticalPointPosition;

        // Zwracamy nową pozycję
        return destinationPosition + offsetPosition;
    }

    private void HandleMoveComplete()
    {
        // Pours the smaller of the remaining stock and the configured amount; e.g. 30 left with 50
        // configured pours 30.
        float pourMilliliters = Mathf.Min(this.InfiniteProduct.stats.quantity, this.Context_ColorFluidPourMilliliters);
        // With nothing to pour, the guard is cleared and the context closes; no return tilt runs
        // on this path.
        if (pourMilliliters <= 0)
        {
            isDuringTilting = false;

            ContextStrategyController.Me.CloseCurrentContext(Callback);
            DyeableObject.TerminatingAction(null);
            return;
        }

        // The completion callback stops the particle, applies hashtags (when the destination
        // supports them) and colour with the same amount, then starts the return tilt.
        this.InfiniteProduct.StartAddAmount(this.InfiniteProduct.quantityPerSphere, pourMilliliters, () =>
        {
            InfiniteProduct.virtualProductTransporter.StopCurrentParticle();
            hashtagsAddable?.AddHashtag(InfiniteProduct, pourMilliliters);
            DyeableObject.AddColor(InfiniteProduct.stats.color, pourMilliliters);

            // The guard clears only once the source is back at its recorded pose, so a click can't
            // start a new tilt during the return.
            Tilt(startPosition, startRotation, () =>
            {
                isDuringTilting = false;
            });
        });
    }

    private void Tilt(Vector3 position, Quaternion rotation, TweenCallback callback)
    {
        isDuringTilting = true;

        SrcData.transform.DOMove(position, Context_AnimationTime, false);
        // Both tweens share one duration, and only the rotation tween carries the completion
        // callback.
        SrcData.transform.DORotate(rotation.eulerAngles, Context_AnimationTime, RotateMode.Fast).OnComplete(callback);
    }
}
