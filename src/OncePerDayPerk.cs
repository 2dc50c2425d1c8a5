/*
 * Perk usable once per day. PerkUsed sets WasUsed and raises OnPerkUsed, and the DayStarted
 * handler clears it for unlocked perks and raises OnPerkReset. Start waits through a coroutine
 * until Game.SceneLoader exists, then reattaches the day handler on every scene load. The save
 * cell stores the unlock flag and WasUsed and restores both after load.
 */
using System;
using UnityEngine;


public class OncePerDayPerk : BasicPerk
{
    public System.Action OnPerkUsed;
    public System.Action OnPerkReset;

    public bool WasUsed;

    public virtual void Start()
    {
        Game.Coroutines.StartCoroutine(AttachToSceneLoaderEventsCoroutine());
    }

    private System.Collections.IEnumerator AttachToSceneLoaderEventsCoroutine()
    {
        // Checks again each frame until the loader is available.
        while (Game.SceneLoader == null)
        {
            yield return null;
        }

        Game.SceneLoader.SceneLoaded += TryAttachToDayFlowManager;
    }

    private void TryAttachToDayFlowManager()
    {
        if (Game.CurrentGameService?.DayFlow != null)
        {
            // Removing before adding keeps a single subscription across repeated scene loads.
            Game.CurrentGameService.DayFlow.DayStarted -= ResetUsage;
            Game.CurrentGameService.DayFlow.DayStarted += ResetUsage;
        }
    }

    public virtual void OnDestroy()
    {
        if (Game.CurrentGameService?.DayFlow != null)
        {
            Game.CurrentGameService.DayFlow.DayStarted -= ResetUsage;
        }
        
    }

    protected virtual void ResetUsage()
    {
        if (IsUnlock)
        {
            WasUsed = false;
            OnPerkReset?.Invoke();
        }
    }

    protected void PerkUsed()
    {
        WasUsed = true;
        OnPerkUsed?.Invoke();
    }

    public void ForceSetWasUSed(bool value)
    {
        // Only true has an effect, and it goes through PerkUsed so OnPerkUsed fires. False leaves
        // WasUsed as it is.
        if (value)
        {
            PerkUsed();
        }
    }

    [Serializable]
    public class OncePerDayPerkSaveCell:BasicPerkSaveCell
    {
        public bool alredyUsedToday;

        /// <summary>
        /// Empty because GetSaveCell copies the fields when creating the cell.
        /// </summary>
        public override void OnSave()
        {
            
        }

        public override void AfterLoad()
        {
            if (SkillSystem.TryGetPerkStatic<OncePerDayPerk>(ID, out var perk))
            {
                perk.ForceSetUnlock(IsUnlock);
                perk.ForceSetWasUSed(alredyUsedToday);
            }
            else
            {
                Debug.LogError($"Failed to get perk {typeof(OncePerDayPerk)}, early return");
            }
        }
    }

    public override BasicPerkSaveCell GetSaveCell()
    {
        return new OncePerDayPerkSaveCell()
        {
            ID = ID,
            IsUnlock = IsUnlock,
            alredyUsedToday = WasUsed,
        };
    }

}
