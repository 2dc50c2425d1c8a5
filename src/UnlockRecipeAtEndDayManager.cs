/*
 * Decides at the end of a day whether to offer a window for unlocking recipes. Event handlers
 * track the day's results: OnNewDay resets the stats, and OnRecipeEnd adds stars and counts ended
 * recipes. The ShowWindow coroutine rebuilds the candidate set from the locked recipes, trims it,
 * and opens the window if the conditions hold. It then waits until the window closes and sets
 * IsFinished. SaveYourself packs DaysSinceLastUnlockRecipe into a save object.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using LanleTix;
using CS;
using CS.GUI;
using WI;

public class UnlockRecipeAtEndDayManager : TemporalSingleton<UnlockRecipeAtEndDayManager>
{
    /// <summary>
    /// Carries only DayCount; BinaryData reports no binary payload by returning false with id
    /// int.MinValue.
    /// </summary>
    public class UnlockRecipeAtEndDayManagerSave : ISavePack
    {
        public void AfterLoad() { }

        public void BeforeSave() { }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data) { }

        public int DayCount;
    }
    /// <summary>
    /// Read here only by SaveYourself.
    /// </summary>
    [HideInInspector]
    public int DaysSinceLastUnlockRecipe;
    /// <summary>
    /// False while ShowWindow runs and true once it is done, so callers can poll it.
    /// </summary>
    [HideInInspector]
    public bool IsFinished;

    /// <summary>
    /// Replaced at each normal day start; it stays null until the first day start or ended recipe.
    /// </summary>
    private DayStats currentDay;
    /// <summary>
    /// Rebuilt by LoadRecipes and emptied at the end of ShowWindow.
    /// </summary>
    private HashSet<Recipe> availableRecipes = new HashSet<Recipe>();

    private class DayStats
    {
        public int EndedRecipesCount;
        public float StarsCollected;

        public DayStats()
        {
            EndedRecipesCount = 0;
            StarsCollected = 0;
        }
        /// <summary>
        /// Average stars per ended recipe; for example, 18 stars over 3 recipes gives 6. It returns
        /// 0 when either value is zero, which also avoids dividing by zero.
        /// </summary>
        public float GetAverange()
        {
            if (EndedRecipesCount == 0 || StarsCollected == 0)
                return 0;

            return StarsCollected / EndedRecipesCount;
        }
    }

    public ISavePack SaveYourself()
    {
        return new UnlockRecipeAtEndDayManagerSave ()
        {
            DayCount = DaysSinceLastUnlockRecipe
        };
    }

    void Start()
    {
        SetAllEvents();
    }

    /// <summary>
    /// The subscriptions are made in Start, and ClearAllEvents is the only place that removes them.
    /// </summary>
    void SetAllEvents()
    {
        Game.CurrentGameService.Time.OnNormalDayStart += OnNewDay;
        RecipesManager.Me.OnRecipeEnd += OnRecipeEnd;
    }

    public void ClearAllEvents()
    {
        Game.CurrentGameService.Time.OnNormalDayStart -= OnNewDay;
        RecipesManager.Me.OnRecipeEnd -= OnRecipeEnd;
    }

    public void OnNewDay()
    {
        SetStartDailyValues();
    }

    /// <summary>
    /// Rebuilt by ExcludeUpgrades, which therefore has to run before the other two exclusion steps
    /// that add to it.
    /// </summary>
    private HashSet<int> inaccessibleRecipesID;

    private void SetStartDailyValues()
    {
        currentDay = new DayStats();
    }

    public void OnRecipeEnd(Recipes.RecipeScoreData r)
    {
        if (r == null)
        {
            Debug.LogError("Null recipe");
            return;
        }

        // Creates the stats lazily when a recipe ends before any day start.
        if (currentDay == null)
        {
            SetStartDailyValues();
        }
        currentDay.StarsCollected += r.stars;
        currentDay.EndedRecipesCount += 1;

    }

    public bool ShouldShowWindow()
    {
        // Rebuilds availableRecipes as a side effect before the check.
        LoadRecipes();
        return ShouldForceToUnlock();
    }

    public IEnumerator ShowWindow()
    {
        IsFinished = false;

        if (ShouldShowWindow())
        {
            // Passes a list copy of the set, then waits frame by frame while the window stays
            // active.
            GUIKitchen.Me.unlockRecipeAtEndDay.OpenWindow(availableRecipes.ToList());
            while (GUIKitchen.Me.unlockRecipeAtEndDay.IsActive)
            {
                yield return null;
            }
        }

        // Runs whether or not the window was shown.
        availableRecipes.Clear();
        IsFinished = true;
    }

    private void ShowLog()
    {
    }

    private bool ShouldForceToUnlock()
    {
        // Any exception yields false. That covers currentDay being null when candidates exist, and
        // a fame level outside CountOfRequireRecipes. An average of exactly 5 fails the star test.
        try
        {
            return availableRecipes.Count > 0               //  There are available recipes that can be unlocked
                && currentDay.GetAverange() > 5             // The player averages more than 5 stars this day
                && PlayerStats.Me.knownRecipes.Count < Constants.Me.CountOfRequireRecipes[PlayerStats.Me.fameLevel]    // There are needed recipes for the players fame level in the locked list
                && PlayerStats.Me.DayNum > 1;                // There are enough days left to not ruin the dayly prompt from recipes at start of day         
        }
        catch
        {
            return false;
        }
    }

    private void LoadRecipes()
    {
        availableRecipes = new HashSet<Recipe>();

        // All recipes are begiste traversed, to check:
        // Makes up an upgraded recipe in the non learned sets
        // Cant be afforded yet

        ExcludeUpgrades();
        // ExcludeUpgrades creates the set, so it must come first; the later steps only add to it.
        ExcludeUpgraded();
        ExcludeUnaffordable();

        LoadAvailableRecipes();
    }

    /// <summary>
    /// Check upgraded recipes
    /// </summary>
    private void ExcludeUpgraded()
    {
        // Every recipe in upgradedRecipes is marked inaccessible by its ID.
        foreach (var recipe in RecipesManager.Me.upgradedRecipes)
            inaccessibleRecipesID.Add(recipe.ID);
    }

    private void ExcludeUpgrades()
    {
        // A new set drops the exclusions from any earlier call. Any recipe that another recipe
        // names as its UpgradeID is excluded; an UpgradeID of -1 is skipped.
        inaccessibleRecipesID = new HashSet<int>();

        // Gather all upgrade id's of recipes
        foreach (var recipe in RecipesManager.Me.GetRecipes())
        {
            // If it's upgradable, store that its upgrades are unavailable
            if (recipe.UpgradeID != -1)
                inaccessibleRecipesID.Add(recipe.UpgradeID);
        }

        // Known upgraded recipes will never be added to the learned set. Checke in ExcludeUpgraded()
    }

    private void ExcludeUnaffordable()
    {
        foreach (var recipe in RecipesManager.Me.lockedRecipes)
        {
            var recipeCost = recipe.UnlockCost;

            // Excluded when the cost exceeds the player's cooking points or the fame level is
            // below the requirement. An equal value passes: a cost of 100 with 100 points is kept.
            if (recipeCost > PlayerStats.Me.cookingPoints || PlayerStats.Me.fameLevel < recipe.UnlockFame)
            {
                inaccessibleRecipesID.Add(recipe.ID);
            }
        }
    }

    private void LoadAvailableRecipes()
    {
        foreach (var recipe in RecipesManager.Me.lockedRecipes)
        {
            if (!inaccessibleRecipesID.Contains(recipe.ID))
            {
                //Do not add duplicates
                availableRecipes.Add(recipe);
            }
        }

        // An exception from ShowLog is only logged, so the trimming below still runs.
        try
        {
            ShowLog();
        }
        catch
        {
            Debug.LogError("Creating UnlockRecipeAtEndDay log failed");
        }

        FitToThreeRecipes();
    }

    private void FitToThreeRecipes()
    {
        // Removes one element chosen by RandomElement on each pass until the count is at most the
        // maximum; 5 candidates with a maximum of 3 take two passes.
        while (availableRecipes.Count > Constants.Me.MaxRecipesCountInUnlockRecipeAtEndDayManager)
        {
            availableRecipes.Remove(availableRecipes.RandomElement());
        }
    }
}
