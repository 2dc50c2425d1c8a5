/*
 * Context strategy that moves items between two slot spawn-point managers. The strategy's
 * Context_SwapSrcDst property can reverse the direction.
 */
using System;
using System.Collections.Generic;
using Spawnpoints;
using UnityEngine;
using LanleTix;

public class TransferBetweenSpawnPointManagers : BaseContextStrategy {
    public float Context_SwapSrcDst { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy,
        Action callback = null) {
        base.ExecuteContext(srcData, destData, strategy, callback);

        var src = srcData.GetComponent<ISlotSpawnPointManagerOwner>();
        var dst = destData.GetComponent<ISlotSpawnPointManagerOwner>();

        Context_SwapSrcDst = GetFloatPropertyValue(strategy, "Context_SwapSrcDst");
        // Any nonzero value swaps the source and destination roles.
        if (Context_SwapSrcDst != 0) {
            (src, dst) = (dst, src);
        }

        // Nothing moves unless both sides have a slot owner.
        if (src != null && dst != null) {
            TransferMovables(src.SlotSpawnPointManager, dst.SlotSpawnPointManager);
        }

        Initialize();
        return this;
    }

    /// <summary>
    /// Transfers busy slots from source, as many as possible to the destination 
    /// </summary>
    public static void TransferMovables(SlotSpawnPointManager source, SlotSpawnPointManager destination) {
        // Two cursors walk the occupied source slots and the empty destination slots in order. It
        // stops when the destination has no empty slot left or when a move fails. Source slots [X,
        // empty, Y] into destination [full, empty, empty] put X in slot 1 and Y in slot 2.
        var currentSrcIdx = 0;
        var currentDstIdx = 0;
        for (; currentSrcIdx < source.SpawnPoints.Count; currentSrcIdx++) {
            var currentSourceSpawnPoint = source.SpawnPoints[currentSrcIdx];
            var movable = currentSourceSpawnPoint.spawn;
            // Empty source slots are skipped, and the destination cursor stays where it is.
            if (movable.IsNull()) continue;
            var isEmpty = TryFindEmptySlotFromIndex(ref currentDstIdx, destination.SpawnPoints);
            if (isEmpty) {
                var isSuccessfullyMoved 
                    = destination.TryMoveMovableToSlot(movable, null, destination.SpawnPoints[currentDstIdx]);
                if (!isSuccessfullyMoved) {
                    return;
                }
            }
            else {
                return;
            }
            // Steps past the slot just filled, so the next search starts after it.
            currentDstIdx++;
        }
    }

    /// <summary>
    /// Moves idx forward in place to the first empty slot at or after it. On failure it leaves idx
    /// equal to Count and returns false.
    /// </summary>
    private static bool TryFindEmptySlotFromIndex(ref int idx, IReadOnlyList<SpawnPoint> spawnPoints) {
        var isEmpty = false;
        while (idx < spawnPoints.Count) {
            if (spawnPoints[idx].spawn.IsNull()) {
                isEmpty = true;
                break;
            }

            idx++;
        }

        return isEmpty;
    }
}
