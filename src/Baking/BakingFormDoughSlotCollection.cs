using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
/// <summary>
/// Slot collection utility. Handy when you need to manage
/// many slots with given point and range. Example: oven.
/// </summary>
public class BakingFormDoughSlotCollection : MonoBehaviour
{
    [Header("Dough Baking Form")]
    [SerializeField] private List<BakingFormDoughSlot> slotCollection;
    public List<BakingFormDoughSlot> SlotCollection => slotCollection;

    /// <summary>
    /// Get collection of slots in range.
    /// </summary>
    /// <param name="position">Center of sphere.</param>
    /// <param name="range">Radius.</param>
    /// <param name="includeNotEmpty">Should include slot with cake?</param>
    /// <param name="includeEmpty">Should include slot without cake?</param>
    /// <typeparam name="T">Lookup class.</typeparam>
    /// <returns>Collection of slots.</returns>
    public List<T> GetSlotsInRange<T>(Vector3 position, float range, bool includeNotEmpty, bool includeEmpty) where T : class
    {
        // A slot with a cake passes only if includeNotEmpty is set, and an empty slot only if
        // includeEmpty is set. Distance is measured from the slot's own transform.
        var slotsInRange = new List<T>();

        foreach (var slot in SlotCollection)
        {
            if (slot.CurrentCake == null && !includeEmpty)
            {
                continue;
            }

            if (slot.CurrentCake != null && !includeNotEmpty)
            {
                continue;
            }

            if (slot is T slotTyped && Vector3.Distance(slot.transform.position , position) <= range)
            {
                slotsInRange.Add(slotTyped);
            }
        }

        return slotsInRange;
    }

    /// <summary>
    /// Get collection of dough fillable slots in range. Ordered from the closest to furthest.
    /// </summary>
    /// <param name="position">Center of sphere.</param>
    /// <param name="range">Radius.</param>
    public List<T> GetDoughFillPossibleSlotsInRange<T>(Vector3 position, float range, IRawDough dough) where T : class
    {
        var slotsInRange = new List<T>();
        float aviableDoughVolume = dough.MillilitersVolume;
        var orderedSlots = new List<BakingFormDoughSlot>(SlotCollection);
        orderedSlots.Sort((a, b) => Vector3.Distance(a.transform.position, position).CompareTo(Vector3.Distance(b.transform.position, position)));

        foreach (var slot in orderedSlots)
        {
            if (slot.CurrentCake != null)
            {
                continue;
            }

            bool inRange = Vector3.Distance(slot.transform.position, position) <= range;
            // For non-whole-fill slots this is the full empty-form volume, so a slot is only
            // chosen if the dough could fill it completely.
            bool sufficientIngredients = aviableDoughVolume >= slot.CalculateSingleDoughInteractionVolume();

            // Adding only if slot is empty. Because we dont want to fill other slots.
            if (slot is T slotTyped)
            {
                if (inRange)
                {
                    if (sufficientIngredients)
                    {
                        slotsInRange.Add(slotTyped);
                        aviableDoughVolume -= slot.CalculateSingleDoughInteractionVolume();
                    }
                }
            }
        }

        return slotsInRange;
    }

    /// <summary>
    /// Found slot by ID.
    /// </summary>
    /// <param name="id">Slot ID</param>
    /// <returns>Result.</returns>
    public BakingFormDoughSlot FindByID(int id)
    {
        foreach (var slot in SlotCollection)
        {
            if (slot.ID == id)
            {
                return slot;
            }
        }

        return null;
    }

    public BakingFormDoughSlot FindByCakeID(int cakeID)
    {
        foreach (var slot in SlotCollection)
        {
            if (slot.CurrentCake != null && slot.CurrentCake.GlobalId == cakeID)
            {
                return slot;
            }
        }

        return null;
    }

    /// <summary>
    /// Found first filled slot.
    /// </summary>
    /// <returns>Result.</returns>
    public BakingFormDoughSlot FindCakeFilledSlot()
    {
        foreach (var slot in SlotCollection)
        {
            if (slot.CurrentCake != null)
            {
                return slot;
            }
        }

        return null;
    }

    /// <summary>
    /// Found first empty slot.
    /// </summary>
    /// <returns>Result.</returns>
    public BakingFormDoughSlot FindEmptySlot()
    {
        foreach (var slot in SlotCollection)
        {
            if (slot.CurrentCake == null)
            {
                return slot;
            }
        }

        return null;
    }
}
}
