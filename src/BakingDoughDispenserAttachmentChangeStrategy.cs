/*
 * Fits the destination attachment onto the source dough dispenser. If the dispenser has no
 * attachment, it is set directly. Otherwise the current one is removed first and moved to a
 * temporary spawn point near the new attachment, and then the new one is set. Both paths invoke
 * the callback and then Strategy.Complete only after SetAttachment reports completion.
 */
using UnityEngine;
using DG.Tweening;
using Baking;
using System;
using Spawnpoints;

#pragma warning disable 0618
#pragma warning disable 0109

/// <summary>
/// 
///     Allow to change attachment of baking dough dispenser.
/// 
/// </summary>
public class BakingDoughDispenserAttachmentChangeStrategy : BaseContextStrategy
{
    public float Context_ChangeTime { get; set; }

    private BakingDoughDispenser _doughDispenser;
    private IBakingDoughDispenserAttachment _doughAttachment;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // Read from the "Context_LockTime" key, not "Context_ChangeTime", and scaled by the global
        // speed multiplier. For example, 0.5 × 2 gives 1.0.
        Context_ChangeTime = GetFloatPropertyValue(strategy, "Context_LockTime") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;

        _doughDispenser = SrcData.GetComponent<BakingDoughDispenser>();
        _doughAttachment = DestData.GetComponent<BakingDoughDispenserAttachment>();

        TriggerAttachmentChange(strategy, callback);

        return this;
    }

    private void TriggerAttachmentChange(ContextStrategies strategy, System.Action callback)
    {
        if (!_doughDispenser.HasAttachment)
        {
            _doughDispenser.SetAttachment(_doughAttachment, () =>
            {
                callback?.Invoke();
                Strategy.Complete();
            });

            return;
        }

        _doughDispenser.RemoveCurrentAttachment((removedAttachment) =>
        {
            // The target is computed from the new attachment's position before it is set, so the
            // removed attachment is moved to where the new one lay.
            var targetSpawnpoint = CreateRemovedAttachmendTargetSapawnPoint(_doughAttachment.gameObject.transform.position);
            LanleTix.Singleton<ActionsManager>.Me.Move(removedAttachment, targetSpawnpoint);
            _doughDispenser.SetAttachment(_doughAttachment, () =>
            {
                callback?.Invoke();
                Strategy.Complete();
            });
        });
    }

    /// <summary>
    /// Creates a new GameObject on each call, 0.25 units above the given position: (1, 0, 2)
    /// becomes (1, 0.25, 2). Its TemporarySpawnpoint accepts any movable destination.
    /// </summary>
    private SpawnPoint CreateRemovedAttachmendTargetSapawnPoint(Vector3 moveToPosition)
    {
        var go = new GameObject
        {
            transform =
            {
                position = moveToPosition + Vector3.up * 0.25f,
            }
        };

        var spawnPoint = go.AddComponent<TemporarySpawnpoint>();
        spawnPoint.movableDestinations = new System.Collections.Generic.List<MovableDestination> { MovableDestination.Any };

        return spawnPoint;
    }
}
