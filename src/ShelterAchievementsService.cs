/*
 * Unlocks and advances platform achievements for the shelter mode. Initialize builds the mask of
 * all seedling IDs and subscribes to mutant population increases, and Deinitialize unsubscribes. A
 * second Initialize returns without calling its callback. The public methods forward to
 * GamingPlatformManager.StatsAchievements, and several of them skip sandbox play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using Initialization;
using Shelter.Mutants;
using UnityEngine;
using LanleTix;

public class ShelterAchievementsService : IInitializable
{
    private const string MUTANT_POPULATION_ACHIEVEMENT_KEY = "DLC_SHELTER_WANT_SET_ON_FIRE";
    private const string WEAPON_UPGRADES_ACHIEVEMENT_KEY = "DLC_SHELTER_GEAR_UP";
    private const string TUTORIAL_ACHIEVEMENT_KEY = "DLC_SHELTER_RAT_RACE";
    private const string SEEDLINGS_ACHIEVEMENT_KEY = "DLC_SHELTER_MACDONALD_FARM";
    private const string SOLD_DISHES_ACHIEVEMENT_KEY = "DLC_SHELTER_I_CAN_DO_THIS_ALL_DAY";
    private const string SOLD_SKEWER_DISHES_ACHIEVEMENT_KEY = "DLC_SHELTER_IT_STINGS_COUNTER";
    private const string MUTANT_BOTTLE_KILL_ACHIEVEMENT_KEY = "DLC_SHELTER_BAR_BRAWL";

    /// <summary>
    /// One bit per seedling ID, indexed as int id / 32 and bit id % 32; Initialize fills it, and
    /// UpdateGrownSeedlingsCount needs it.
    /// </summary>
    private int[] allSeedlingsBitMask;
    private int[] grownSeedlingsIDs = new int[] { 5009, 5010, 5011, 5013, 5015, 5018, 5020, 5025, 5027 };

    public bool Initialized { get; private set; }

    public void Initialize(Action initialized)
    {
        if (Initialized)
            return;

        // Sized from the largest ID: 5027 / 32 = 157, so 158 ints; 5009 lands in int 156 at bit
        // 17, and 5027 in int 157 at bit 3.
        int bitsNeed = grownSeedlingsIDs.Length != 0 ? grownSeedlingsIDs.Max() / 32 : 0;
        allSeedlingsBitMask = new int[bitsNeed + 1];
        
        foreach (var id in grownSeedlingsIDs)
        {
            int index = id / 32;
            if (index >= allSeedlingsBitMask.Length)
            {
                index = 0;
            }
            
            allSeedlingsBitMask[index] = allSeedlingsBitMask[index].SetBitToInt(id % 32, true);
        }
        
        ShelterMutantSpawnersManager.Me.MutantsPopulationIncreased += OnMutantPopulationChanged;
        
        Initialized = true;
        initialized?.Invoke();
    }

    public void Deinitialize()
    {
        // Skips unsubscribing when the manager instance is null.
        if (ShelterMutantSpawnersManager.Me != null)
        {
            ShelterMutantSpawnersManager.Me.MutantsPopulationIncreased -= OnMutantPopulationChanged;
        }
        Initialized = false;
    }

    public void OnMutantPopulationChanged()
    {
        if (GameManager.Me.IsSandboxMode) 
            return;

        int mutantsMaxPopulation = Game.Configurations.Shelter.Mutants.MaxMutantsPopulationNumber;
        var mutantTypes = Enum.GetValues(typeof(MutantType));
        bool everyMutantHasMaxPopulation = true;
        // Every type except None must be at or above the configured maximum; the first type that
        // falls short stops the scan.
        foreach (MutantType mutantType in mutantTypes) 
        {
            if (mutantType != MutantType.None && ShelterMutantSpawnersManager.Me.GetMutantPopulation(mutantType) < mutantsMaxPopulation)
            {
                everyMutantHasMaxPopulation = false;
                break;
            }
        }

        if (everyMutantHasMaxPopulation)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement(MUTANT_POPULATION_ACHIEVEMENT_KEY);
        }
    }

    public void UnlockFactionAchievement(string achievementID)
    {
        if(!string.IsNullOrEmpty(achievementID))
            GamingPlatformManager.StatsAchievements.UnlockAchievement(achievementID);
    }
    
    public void UnlockMutantBottleKillAchievement()
    {
        GamingPlatformManager.StatsAchievements.UnlockAchievement(MUTANT_BOTTLE_KILL_ACHIEVEMENT_KEY);
    }
    
	public void CheckWeaponUpgrades(System.Collections.Generic.List<WeaponUpgrade> weaponUpgrades)
    {
        // All returns true for an empty list, so a list with no upgrades also counts as fully
        // modified.
        bool weaponIsFullyModified = weaponUpgrades.All(weaponUpgrade => weaponUpgrade.IsUnlocked);

        // Sandbox is excluded here through GameState rather than IsSandboxMode.
        if (weaponIsFullyModified &&  GameManager.Me.GameState != GameState.Sandbox)
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement(WEAPON_UPGRADES_ACHIEVEMENT_KEY);
        }
    }

    public void UpdateTutorialAchievementState()
    {
        GamingPlatformManager.StatsAchievements.UnlockAchievement(TUTORIAL_ACHIEVEMENT_KEY);
    }

    public void UpdateSoldSkewerDishesCount(Container container)
    {
        // A container adds 1 to the stat if it holds any GrillSkewer, however many it holds.
        if (container.movables.OfType<GrillSkewer>().Any())
        {
            GamingPlatformManager.StatsAchievements.IncrementStatForAchievements(SOLD_SKEWER_DISHES_ACHIEVEMENT_KEY, 1);
        }
    }

    public void UpdateSoldDishesCount(int dishID)
    {
        // Sets this dish's bit in the named mask stat and pairs the achievement key with the full
        // recipe mask from RecipesManager.
        GamingPlatformUtils.UpdateBitStat(GamingPlatformManager.StatsAchievements,
            "MASK_DLC_SHELTER_I_CAN_DO_THIS_ALL_DAY", true, dishID,
            new KeyValuePair<string, int[]>(SOLD_DISHES_ACHIEVEMENT_KEY, TemporalSingleton<RecipesManager>.Me.allRecipesBitMask));
    }

    /// <summary>
    /// Same bit update for seedlings, compared against the mask built in Initialize.
    /// </summary>
    public void UpdateGrownSeedlingsCount(int seedlingID)
    {
        GamingPlatformUtils.UpdateBitStat(GamingPlatformManager.StatsAchievements,
            "MASK_DLC_SHELTER_MACDONALD_FARM", true, seedlingID,
            new KeyValuePair<string, int[]>(SEEDLINGS_ACHIEVEMENT_KEY, allSeedlingsBitMask));
    }
}
