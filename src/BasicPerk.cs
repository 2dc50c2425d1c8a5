using System;
using UnityEngine;
using LanleTix;

/// <summary>
/// Base for every perk and skill component; holds the unlock flag, unlock events, localization keys
/// and the save cell used to persist state.
/// </summary>
public abstract class BasicPerk : MonoBehaviour
{
    #region Static
    #region Serialized Fields
    public bool RecommendedForNewbies;

    /// <summary>
    /// ID needs to have unique number.
    /// </summary>
    public int ID = -1;

    public System.Action OnPerkUnlock;
    public System.Action OnPerkLocked;

    public Sprite Icon;

    /// <summary>
    /// FameLvL needed to unlock this perk
    /// </summary>
    public virtual int MinimalLvL { get; private set; } = -1;

    /// <summary>
    /// Determine if this particular perk can be unlocked in CSim Sandbox/Husband's Room Mode (e.g. could mess with game state)
    /// </summary>
    public bool EnabledInSandbox = true;

    /// <summary>
    /// Allows using custom key in ctrl-f Localization. If this is left empty, then LocaliazationKey will default to Type::ToString()
    /// </summary>
    [SerializeField] private string customLocalizationKey;

    #endregion

    // bool can not has name translated variable, because after scene switch, dish perk will be somehow checked.
    protected bool isUnlock;


    #endregion


    /// <summary>
    /// The setter always raises OnPerkUnlock or OnPerkLocked, even when the value does not change,
    /// so listeners may run twice.
    /// </summary>
    public virtual bool IsUnlock
    {
        get => isUnlock;
        set
        {
            isUnlock = value;

            if (isUnlock)
                OnPerkUnlock?.Invoke();
            else
                OnPerkLocked?.Invoke();
        }
    }
    /// <summary>
    /// Falls back to the runtime type name, so renaming a perk class changes its localization key
    /// unless customLocalizationKey is set.
    /// </summary>
    public string LocalizationKey => string.IsNullOrEmpty(customLocalizationKey) ? GetType().ToString() : customLocalizationKey;
    protected string LocalizationDescriptionKey => LocalizationKey + "_desc";

    public new string name => Localization.Get(LocalizationKey);

    /// <summary>
    /// Logs an error instead of raising events again when already unlocked; the PERK_BUY
    /// achievement is skipped in Sandbox state.
    /// </summary>
    public void Unlock()
    {
        if (IsUnlock)
        {
            Debug.LogError("Perk with ID: " + ID + " is already unlocked");
        }
        else
        {
            // CSIM-2673 - don't want to pollute sandbox achievements
            if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
            {
                BC.GamingPlatforms.GamingPlatformManager.StatsAchievements.UnlockAchievement("PERK_BUY");
            }
           
            IsUnlock = true;
        }
    }

    /// <summary>
    /// This function returns bool to determine if action was done or not
    /// </summary>
    public bool TryDisablePerk()
    {
        if (!IsUnlock)
        {
            return false;
        }
        if (SkillSystem.Me.IsNull())
        {
            Debug.LogError("Skill system is null, early return");
            return false;
        }
        // Locks first, then pushes MinimalLvL to int.MaxValue so no fame level can reach it, then
        // removes the perk from the skill system.
        ForceSetUnlock(false);
        ChangeUnlockability(false);
        SkillSystem.Me.RemovePerk(ID);
        SkillSystem.Me.SkipChoosePerk();
        SkillSystem.Me.SaveBoughtPerkID(7777);

        return true;
    }

    public void SetMinimalLevel(int desiredLevel = -1)
    {
        MinimalLvL = desiredLevel;
    }

    public void ForceSetUnlock(bool value)
    {
        IsUnlock = value;
    }
    public void ChangeUnlockability(bool desiredValue)
    {
        // true gives int.MinValue, which any fame level meets; false gives int.MaxValue, which
        // none can.
        SetMinimalLevel(desiredValue == true ? int.MinValue : int.MaxValue);
    }


    [Serializable]
    public class BasicPerkSaveCell
    {
        public int ID;
        public bool IsUnlock;

        /// <summary>
        /// Reads the live perk by ID; a missing perk is saved as locked.
        /// </summary>
        public virtual void OnSave()
        {
            if (SkillSystem.TryGetPerkStatic(ID, out BasicPerk result))
            {
                this.IsUnlock = result.IsUnlock;
            }
            else
            {
                this.IsUnlock = false;
            }
        }

        public virtual void AfterLoad()
        {
            if (SkillSystem.TryGetPerkStatic(ID, out BasicPerk result))
            {
                // Uses ForceSetUnlock, so loading raises the unlock or lock events just like a
                // purchase.
                result.ForceSetUnlock(IsUnlock);
            }
            else
            {
                Debug.LogError("Couldnt get perk with id " + ID + ", failed to load");
            }
        }
    }
    
    /// <summary>
    /// The base cell has default ID and IsUnlock; OnSave fills IsUnlock from the perk looked up by
    /// ID.
    /// </summary>
    public virtual  BasicPerkSaveCell GetSaveCell()
    {
        return new BasicPerkSaveCell();
    }

    public virtual string GetDescription()
    {
        return Localization.Get(LocalizationDescriptionKey);
    }
}
