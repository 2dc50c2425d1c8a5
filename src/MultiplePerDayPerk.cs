/*
 * Perk usable up to maxUsesPerDay times per day. Use increments a counter only while unlocked and
 * under the cap, and PerkUsed reports whether another use remains. The DayStarted subscription
 * made in Start zeroes the counter of unlocked perks and raises PerkReset. The save cell stores
 * the unlock flag and counter and restores both after load.
 */
using System;
using UnityEngine;

public class MultiplePerDayPerk : BasicPerk
{
    [SerializeField] private int maxUsesPerDay;
    private int usageCounter;

    public System.Action<bool> PerkUsed;

    public System.Action PerkReset;

    public virtual bool CanBeUse => IsUnlock && usageCounter < maxUsesPerDay;

    public int MaxUsesPerDay => maxUsesPerDay;

    public int UsageCounter => usageCounter;

    public int UsageLeft => maxUsesPerDay - usageCounter;

    public virtual void Start()
    {
        Game.CurrentGameService.DayFlow.DayStarted += ResetUsage;
    }

    public virtual void OnDestroy()
    {
        Game.CurrentGameService.DayFlow.DayStarted -= ResetUsage;
    }

    protected virtual void ResetUsage()
    {
        if (IsUnlock)
        {
            usageCounter = 0;
            PerkReset?.Invoke();
        }
    }

    public bool Use()
    {
        if (CanBeUse)
        {
            usageCounter++;
            // CanBeUse is read after the increment, so with a maximum of 2 the first use reports
            // true and the second false.
            PerkUsed?.Invoke(CanBeUse);
            return true;
        }
        else
        {
            return false;
        }
    }

    private void ForceSetUsageCounter(int value)
    {
        usageCounter = value;
    }

    [Serializable]
    public class MultiplePerDayPerkSaveCell : BasicPerkSaveCell
    {
        public int usageCounter;

        /// <summary>
        /// Left empty because GetSaveCell already copies every field when the cell is created.
        /// </summary>
        public override void OnSave()
        {
            
        }

        public override void AfterLoad()
        {
            // Looks the perk up by ID and sets the counter directly, so PerkUsed does not fire.
            if (SkillSystem.TryGetPerkStatic<MultiplePerDayPerk>(ID, out var perk))
            {
                perk.ForceSetUnlock(IsUnlock);
                perk.ForceSetUsageCounter(usageCounter);
            }
            else
            {
                Debug.LogError($"Failed to get perk {typeof(MultiplePerDayPerk)}, early return");
            }
        }
    }

    public override BasicPerkSaveCell GetSaveCell()
    {
        return new MultiplePerDayPerkSaveCell()
        {
            ID = ID,
            IsUnlock = IsUnlock,
            usageCounter = usageCounter
        };
    }
}
