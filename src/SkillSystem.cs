/*
 * Holds the game's skills and perks, the unspent skill points and a reset counter, and saves and
 * restores them through the save system. Init registers the singleton for saving and builds ID and
 * type lookups from the serialized perk and skill lists. The static and instance TryGet methods
 * read only those lookups, so they find nothing before Init has run. SaveYourself packs points,
 * reset count, bought and duplicated perk IDs, each skill's upgrade level and each perk's save
 * cell into a SkillSystemSave, whose AfterLoad writes them back onto the live singleton. Spent and
 * refunded points are the sum of a skill's SkillPointsCost entries below its UpgradeLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LanleTix;
using UnityEngine;
using WI;

public abstract class SkillSystem :TemporalSingleton<SkillSystem>, ISaveable
{
    /// <summary>
    /// Plain save pack in which Skills pairs each skill ID with its upgrade level. AfterLoad writes
    /// into the live singleton Me, so that instance must exist when a save is loaded.
    /// </summary>
    public class SkillSystemSave : ISavePack
    {
        [SerializeField]
        public int[] PerksUpgradeLevel;
        public int SkillsPoint;
        public List<KeyValuePair<int, int>> Skills;
        public List<BasicPerk.BasicPerkSaveCell> Perks;
        public List<int> BoughtPerks;
        /// <summary>
        /// Defaults to 1, like the live counter, so a pack without this value still gives the base
        /// reset cost.
        /// </summary>
        public int ResetCounts = 1;
        public List<int> DuplicatedPerks = new List<int>();

        /// <summary>
        /// Order: points and reset count first, then skill levels and perk cells, then the
        /// bought-perk lists, then Career-mode unlocks. IsAlreadyLoaded is set only after all of
        /// these.
        /// </summary>
        public void AfterLoad()
        {
            Me.SkillPoints = SkillsPoint;
            Me.SetResetCounts(ResetCounts);

            LoadSkillsAndPerksLists();
            
            if (BoughtPerks != null)
            {
                // The saved duplicate list is extended with every repeat inside BoughtPerks, and
                // the live bought list keeps one copy of each ID. Example: BoughtPerks [4, 7, 4,
                // 4] appends [4, 4] to the duplicates and leaves bought as [4, 7].
                Me.duplicatedPerksIDs = DuplicatedPerks;
                Me.duplicatedPerksIDs.AddRange(GetDuplicatedPerks(BoughtPerks));
                Me.boughtPerks = BoughtPerks.Distinct().ToList();
            }
            
            // Only in Career state are perks whose IDs were bought force-unlocked. An ID that
            // fails the lookup is skipped without a message.
            if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Career))
            {
                foreach (var perk in Perks)
                {
                    if (BoughtPerks.Contains(perk.ID) &&  TryGetPerkStatic(perk.ID,out BasicPerk loadedPerk))
                        loadedPerk.ForceSetUnlock(true);
                }
            }

            Me.IsAlreadyLoaded = true;
        }

        /// <summary>
        /// Each entry is applied inside its own try, so a failing skill or perk logs an error and
        /// the rest still load. A skill ID with no match is skipped without logging, because
        /// TryGetSkillStatic just returns false.
        /// </summary>
        void LoadSkillsAndPerksLists()
        {
            if (Skills != null)
            {
                foreach (KeyValuePair<int, int> skill in Skills)
                {
                    try
                    {
                        if (TryGetSkillStatic(skill.Key, out BasicSkill loadedSkill))
                            loadedSkill.ForceSetUpgrade(skill.Value);
                    }
                    catch
                    {
                        Debug.LogError("Skill with ID: " + skill.Key + " does't exist");
                    }
                }
            }

            if (Perks != null)
            {
                foreach (BasicPerk.BasicPerkSaveCell perk in Perks)
                {
                    try
                    {
                        perk.AfterLoad();
                    }
                    catch { Debug.LogError("Perk with ID: " + perk.ID + " does't exist");}
                }
            }
        }

        public void BeforeSave()
        {
            
        }

        /// <summary>
        /// Returns false with no payload, so this pack carries no binary data.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
        
        /// <summary>
        /// Returns every occurrence after the first, so an ID seen n times appears n-1 times.
        /// Example: [2, 2, 5, 2] gives [2, 2].
        /// </summary>
        List<int> GetDuplicatedPerks(List<int> perksToCheck)
        {
            List<int> perksIDS = new List<int>();

            List<int> duplicatedPerks = new List<int>();

            foreach (int id in perksToCheck)
            {
                if (perksIDS.Contains(id))
                    duplicatedPerks.Add(id);
                else
                    perksIDS.Add(id);
            }

            return duplicatedPerks;
        }
    }

    public int ResetCount => resetCounts;
    
    public const int MAX_UPGRADE_LVL = 3;
    public const int SKILL_POINTS_PERK_ID = 7777;
    /// <summary>
    /// Reset cost is this times ResetCount. With the counter at 1 the first reset costs 1000 and
    /// the next costs 2000.
    /// </summary>
    public const int SKILL_RESET_BASE_COST = 1000;
    
    [Header("Main Values")]
    public int SkillPoints;
    public int PerkPoints;
    /// <summary>
    /// Both AddPointsOnNewFameLevel and SkipChoosePerk add this amount.
    /// </summary>
    public int SkillPointsRewardOnSkip = 3;

    [Header("Main References")]
    [SerializeField] protected List<BasicPerk> perks;
    [SerializeField] protected List<BasicSkill> skills;
    
    public GameObject PerksHolder;
    public GameObject SkillsHolder;

    /// <summary>
    /// Resetowanie umiejetnosci zwieksza licznik. To z kolei zwieksza koszt resetowania
    /// </summary>
    private int resetCounts = 1;
    protected List<int> boughtPerks = new List<int>();
    protected List<int> duplicatedPerksIDs = new List<int>();
    
    /// <summary>
    /// Filled in Init with TryAdd, so for a repeated ID or class the first list entry wins. The
    /// type maps are keyed by each object's exact runtime class.
    /// </summary>
    private Dictionary<int, BasicPerk> perksById = new Dictionary<int, BasicPerk>();
    private Dictionary<int, BasicSkill> skillsById = new Dictionary<int, BasicSkill>();
    private Dictionary<Type, BasicPerk> perksByType = new Dictionary<Type, BasicPerk>();
    private Dictionary<Type, BasicSkill> skillsByType = new Dictionary<Type, BasicSkill>();

    public event Action<int> PerkBought;
    
    /// <summary>
    /// Registers with the save manager, then builds the four lookups from the serialized lists.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        
        Game.SaveLoadManager.RegisterToSaveAsUnique(this);
        
        foreach (BasicPerk perk in perks)
        {
            perksById.TryAdd(perk.ID, perk);
            perksByType.TryAdd(perk.GetType(), perk); 
        }

        foreach (BasicSkill skill in skills)
        {
            skillsById.TryAdd(skill.ID, skill);
            skillsByType.TryAdd(skill.GetType(), skill);
        }
    }

    protected override void OnSingletonDestroy()
    {
        base.OnSingletonDestroy();
        
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    public void AddPointsOnNewFameLevel()
    {
        SkillPoints += SkillPointsRewardOnSkip;
    }

    /// <summary>
    /// Does nothing when cash is below the current cost. Otherwise it charges credit, sums each
    /// skill's costs for its reached levels, sets every skill to level 0, raises the counter and
    /// returns the points. Example: a skill at level 2 with costs [1, 2, 3] returns 3 points.
    /// </summary>
    public void ResetAllSkills()
    {
        if (PlayerStats.Me.Cash >= SKILL_RESET_BASE_COST * ResetCount)
        {
            PlayerStats.Me.ChangeCash(-(SKILL_RESET_BASE_COST * ResetCount), PlayerStats.CashType.CREDIT);
            
            int spentPoints = 0;
        
            foreach (var skill in skills)
            {
                for (int i = 0; i < skill.UpgradeLevel; i++)
                {
                    spentPoints += (int)skill.SkillPointsCost[i];
                }
            
                skill.ForceSetUpgrade(0);
            }

            resetCounts++;
            SkillPoints += spentPoints;
        }
    }
    
    /// <summary>
    /// Same sum as the reset refund, but it changes no state.
    /// </summary>
    public int GetSpentSkillPoints()
    {
        int spentPoints = 0;
        
        foreach (var skill in skills)
        {
            for (int i = 0; i < skill.UpgradeLevel; i++)
            {
                spentPoints += (int)skill.SkillPointsCost[i];
            }
        }

        return spentPoints;
    }
    
    public void SkipChoosePerk()
    {
        SkillPoints += SkillPointsRewardOnSkip;
    }

    /// <summary>
    /// Adds the cost of each level from 1 up to the skill's UpgradeLevel, capped at
    /// MAX_UPGRADE_LVL. It only credits points and leaves the skill's level unchanged.
    /// </summary>
    public void RefundSkill(BasicSkill skill)
    {
        for (int i = 1; i <= MAX_UPGRADE_LVL; i++)
        {
            if(i > skill.UpgradeLevel)
                break;
            
            SkillPoints += (int)skill.SkillPointsCost[i-1];
        }
    }

    public void ClearAllUpgradeEventsInSkills()
    {
        foreach (var skill in skills)
        {
            skill.ClearUpgradeEvent();
        }
    }

    #region Editor_Only

    /// <summary>
    /// Replaces both lists with the components found on the two holder objects. The lookups are
    /// rebuilt only when Init next runs.
    /// </summary>
    void ImportPerksAndSkills()
    {
        perks = PerksHolder.GetComponents<BasicPerk>().ToList();
        skills = SkillsHolder.GetComponents<BasicSkill>().ToList();
    }
    #endregion
    #region Get_Methods
    
    /// <summary>
    /// The ID is stored once, but PerkBought fires on every call, even for an ID that was already
    /// bought.
    /// </summary>
    public void SaveBoughtPerkID(int id)
    {
        if (!boughtPerks.Contains(id))
        {
            boughtPerks.Add(id);
        }
        
        PerkBought?.Invoke(id);
    }

    /// <summary>
    /// List.Remove drops only the first occurrence, and the perk's unlock state is not touched.
    /// </summary>
    public void RemovePerk(int id)
    {
        boughtPerks.Remove(id);
    }
    
    /// <summary>
    /// False when there is no singleton, no perk of exactly class T, or the perk is still locked.
    /// </summary>
    public static bool IsPerkUnlocked<T>() where T : BasicPerk
    {
        return Me != null && Me.TryGetPerk(out T perk) && perk.IsUnlock;
    }

    public static bool TryGetPerkUnlockedStatic<T>(out T perk) where T : BasicPerk
    {
        if (Me == null)
        {
            perk = null;
            return false;
        }

        if (Me.TryGetPerk(out perk) && perk.IsUnlock)
        {
            return true;  
        }

        perk = null;
        return false;
    }
    
    public static bool TryGetPerkStatic<T>(out T perk) where T : BasicPerk
    {
        if (Me.IsNull())
        {
            perk = null;
            return false;
        }
        
        return Me.TryGetPerk(out perk);
    }

    /// <summary>
    /// The key is typeof(T), so T must be the perk's exact class. Asking with a base class finds
    /// nothing.
    /// </summary>
    public bool TryGetPerk<T>(out T perk) where T : BasicPerk
    {
        if (perksByType.TryGetValue(typeof(T), out BasicPerk perkA))
        {
            perk = perkA as T;
            return perk != null;
        }

        perk = null;
        return false;
    }
    
    public static bool TryGetPerkStatic<T>(int id, out T perk) where T : BasicPerk
    {
        if (Me.IsNull())
        {
            perk = null;
            return false;
        }
        
        return Me.TryGetPerk(id, out perk);
    }
    
    /// <summary>
    /// An ID lookup can find a perk of another class. The as-cast then gives null and the method
    /// returns false.
    /// </summary>
    public bool TryGetPerk<T>(int id, out T perk) where T : BasicPerk
    {
        if (perksById.TryGetValue(id, out BasicPerk perkA))
        {
            perk = perkA as T;
            return perk != null;
        }

        perk = null;
        return false;
    }
    
    public static bool TryGetSkillStatic<T>(out T skill) where T : BasicSkill
    {
        if (Me.IsNull())
        {
            skill = null;
            return false;
        }
        
        return Me.TryGetSkill(out skill);
    }

    public bool TryGetSkill<T>(out T skill) where T : BasicSkill
    {
        if (skillsByType.TryGetValue(typeof(T), out BasicSkill skillA))
        {
            skill = skillA as T;
            return skill != null;
        }

        skill = null;
        return false;
    }

    /// <summary>
    /// Reads the ID map directly and applies the same cast rule as the instance lookup by ID.
    /// </summary>
    public static bool TryGetSkillStatic<T>(int id, out T skill) where T : BasicSkill
    {
        if (Me.IsNull())
        {
            skill = null;
            return false;
        }
        
        if (Me.skillsById.TryGetValue(id, out BasicSkill skillA))
        {
            skill = skillA as T;
            return skill != null;
        }

        skill = null;
        return false;
    }

    public List<BasicPerk> GetAllPerks()
    {
        return perks.FindAll(x => x != null).ToList();
    }

    public List<int> GetBoughtPerksIDs()
    {
        // Returns the IDs of listed perks that count as bought, in list order, so bought IDs with
        // no perk in the list are left out. IsPerkBought is virtual and can change what counts.
        return GetAllPerks()?.Where(perk => IsPerkBought(perk.ID)).Select(perkData => perkData.ID).ToList() ?? new List<int>();
    }

    public virtual bool IsPerkBought(int perkID) => boughtPerks.Contains(perkID);

    public List<int> GetUnlockedPerksIDs()
    {
        List<int> unlockedPerksIds = new List<int>();

        foreach (BasicPerk perk in perks)
        {
            if(perk.IsUnlock)
                unlockedPerksIds.Add(perk.ID);
        }
        
        return unlockedPerksIds;
    }

    public List<BasicSkill> GetAllSkills()
    {
        return skills.FindAll(x => x != null).ToList();
    }

    public List<BasicSkill> GetAllSkillsOnLevel(int level)
    {
        return skills.FindAll(x => x != null).Where(x => x.UpgradeLevel == level).ToList();
    }
    
    /// <summary>
    /// Lista perków dostepnych do wyboru
    /// </summary>
    public List<BasicPerk> GetAllAvailbleToUnlockPerks()
    {
        // Example: at experience level 5, a locked perk with MinimalLvL 5 is listed and one with 6
        // is not.
        return perks.FindAll(x => x.MinimalLvL <= PlayerStats.Me.expLevel && !x.IsUnlock);
    }
    
    /// <summary>
    /// Lista skilli dostepnych do wyboru
    /// </summary>
    public List<BasicSkill> GetAllAvailbleToUpgradeSkills()
    {
        // A skill also drops out once it reaches MAX_UPGRADE_LVL (3).
        return skills.FindAll(x => x.MinimalFameLevel <= PlayerStats.Me.fameLevel && x.UpgradeLevel < MAX_UPGRADE_LVL);
    }

    public List<BasicPerk> GetAllAccessiblePerks()
    {
        return perks.FindAll(x => x.MinimalLvL <= PlayerStats.Me.expLevel);
    }


    public List<BasicSkill> GetAllAccessibleSkills()
    {
        // Needs both the fame requirement and the experience requirement to be met.
        return skills.FindAll(x => x.MinimalFameLevel <= PlayerStats.Me.fameLevel && !(x.MinimalLvL > PlayerStats.Me.expLevel));
    }

    public List<BasicPerk> GetAllUnlockedPerks()
    {
        return perks.FindAll(x => x.IsUnlock);
    }
    
    public List<BasicSkill> GetAllUnlockedSkills()
    {
        return skills.FindAll(x => x.IsUnlock);
    }
    #endregion

    /// <summary>
    /// Sets every skill to the maximum level without spending any points.
    /// </summary>
    public void UpgradeAllSkills()
    {
        foreach (var skill in skills)
        {
            skill.ForceSetUpgrade(MAX_UPGRADE_LVL);
        }
    }
    
    /// <summary>
    /// Records each ID as bought, which raises PerkBought, before unlocking the perk.
    /// </summary>
    public void UnlockAllPerks()
    {
        foreach (var perk in perks)
        {
            SaveBoughtPerkID(perk.ID);
            perk.Unlock();
        }
    }
    
    /// <summary>
    /// Locks every perk but leaves the bought-ID list untouched.
    /// </summary>
    public void ResetAllPerks()
    {
        foreach (var perk in perks)
        {
            perk.ForceSetUnlock(false);
        }
    }

    public void SetResetCounts(int value)
    {
        resetCounts = value;
    }
    #region Save
    
    /// <summary>
    /// BoughtPerks is the live list itself, while DuplicatedPerks gets a new copy.
    /// </summary>
    public ISavePack SaveYourself()
    {
        SkillSystemSave skillsData = new SkillSystemSave();

        skillsData.SkillsPoint = SkillPoints;
        skillsData.ResetCounts = resetCounts;
        
        skillsData.Skills = new List<KeyValuePair<int, int>>();
        skillsData.Perks = new List<BasicPerk.BasicPerkSaveCell>();
        
        skillsData.BoughtPerks = boughtPerks;
        skillsData.DuplicatedPerks = new List<int>(duplicatedPerksIDs);
        
        
        foreach (var skill in skills)
        {
            skillsData.Skills.Add(new KeyValuePair<int, int>(skill.ID,skill.UpgradeLevel));
        }

        foreach (var perk in perks)
        {
            // The ID is stamped onto each cell before OnSave, because loading and its error
            // messages identify perks by this ID.
            BasicPerk.BasicPerkSaveCell perkCell = perk.GetSaveCell();
            perkCell.ID = perk.ID;
            perkCell.OnSave();
            
            skillsData.Perks.Add(perkCell);
        }

        return skillsData;
    }
    
    public int SavePriority => 101;

    public bool SaveInDefaultSave => true;

    public bool IsAlreadyLoaded { get; protected set; }

    #endregion
}
