/*
 * Serializable snapshot of one slot: its ID and the GlobalId of its cake, or -1 when the slot is
 * empty, which BakingFormDoughSlot.ApplySave reads as nothing to restore.
 */
using UnityEngine;

namespace Baking
{
/// <summary>
/// Save data derived from BakingFormDoughSlot. Specifies fillable baking form slot.
/// </summary>
[System.Serializable]
public class BakingFormDoughSlotSave
{
    public int bakingFormDoughSlotID;
    public int bakingFormDoughSlotCakeID;

    public BakingFormDoughSlotSave()
    {
    }

    public BakingFormDoughSlotSave(BakingFormDoughSlot bakingFormDoughSlot)
    {
        this.bakingFormDoughSlotID = bakingFormDoughSlot.ID;
        this.bakingFormDoughSlotCakeID = bakingFormDoughSlot.CurrentCake != null
                                             ? bakingFormDoughSlot.CurrentCake.GlobalId
                                             : -1;
    }
}
}
