/*
 * Runs the kitchen's order flow. It loads the recipe templates for the current content and sorts
 * them into known, locked and upgraded lists from player stats. It also keeps a weighted
 * availability pool of known recipes. On simulation ticks, Update advances serveTime, starts
 * queued RecipeStart entries when their time comes, and draws new orders through DrawRecipe and
 * TryDrawRecipe while the summed workload is below the fame level's minimum. Each active recipe
 * then moves through started, near-end, overtime and failure stages. Drawing picks by weight and
 * hands the picked entry's points to the other entries, so a recently drawn recipe becomes less
 * likely to be drawn again. EndRecipe scores and removes instances, while NextDay, GetDishOfTheDay
 * and the save pack reset, reweight and persist this state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using CS.CookingSchool;
using CS.GUI;
using CS.GUI.RecipeMenu;
using CS.GUI.TV;
using Newtonsoft.Json;
using Recipes;
using Recipes.Scoring;
using UnityEngine;
using LanleTix;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

using Object = UnityEngine.Object;
using WI;

/// <summary>
/// Registers itself with the save system in Init. Recipes stays null until InitializeCoroutine has
/// finished, so every lookup that goes through it must wait for that.
/// </summary>
public class RecipesManager : TemporalSingleton<RecipesManager>, ISaveable
{
    /// <summary>
    /// Raised after UpgradeRecipe has swapped every active and queued instance over to the upgraded
    /// template.
    /// </summary>
    public System.Action OnRecipeUpgrade;

    /// <summary>
    /// Weighted draw pool. The same recipe can appear in several entries, because the dish of the
    /// day adds extra copies. Entries are picked with probability proportional to
    /// recipeAvailabilityPoints.
    /// </summary>
    private List<RecipeAvailability> availableRecipes = new List<RecipeAvailability>();
    /// <summary>
    /// Searched by GeneratedID in FindComponent.
    /// </summary>
    public List<DishComponentData> components = new List<DishComponentData>();

	[HideInInspector]
    public bool isJurorNext;

	[HideInInspector]
	public Recipe dishDelDia;

	/// <summary>
	/// One int per 32 recipe IDs. Bit (ID % 32) of element (ID / 32) is set for each loaded recipe.
	/// </summary>
	public int[] allRecipesBitMask;

    /// <summary>
    /// Live recipe instances created by StartRecipe. Update advances their timers each tick, and
    /// EndRecipe removes them.
    /// </summary>
    [HideInInspector] public List<Recipe> currentRecipes = new List<Recipe>();
    [HideInInspector] public List<Recipe> knownRecipes = new List<Recipe>();
    [HideInInspector] public List<Recipe> lockedRecipes = new List<Recipe>();
    [HideInInspector] public List<Recipe> upgradedRecipes = new List<Recipe>();
    [HideInInspector] public List<int> pinnedRecipeTemplates = new List<int>();


	public bool IgnoreOvertimeInIntensity = true;
    /// <summary>
    /// Summed WorkloadIntensity of active orders. Update and TryDrawRecipe compare it against the
    /// fame level's minimum and maximum. When overtime is ignored, only STARTED and NEAR_END
    /// recipes count, so orders in OVERTIME, FAILURE or ENDED add nothing.
    /// </summary>
    public float CurrentDishIntensity
    {
        get
        {
            if (IgnoreOvertimeInIntensity)
            {
                var nonOvertime = currentRecipes.Where(p => p.timeStage == RecipeTimeStage.STARTED || p.timeStage == RecipeTimeStage.NEAR_END).ToList();
                if (nonOvertime.Count > 0)
                {
                    return nonOvertime.Sum(p => p.WorkloadIntensity);

                }
                else
                {
                    return 0f;
                }
            }
            else
            {
                return currentRecipes.Sum(p => p.WorkloadIntensity);
            }
        }
    }
    [HideInInspector]
    public List<RecipeStart> forThisDayRecipes = new List<RecipeStart>();
    public List<RecipeStart> ForThisDayRecipesAdditional { get { return forThisDayRecipesAdditional; } }
    public float recipesMargin = 0.25f;
    /// <summary>
    /// Recipes that failed during the per-recipe loop in Update. They are ended after the loop,
    /// because ending one removes it from currentRecipes while that list is being enumerated.
    /// </summary>
    private List<Recipe> toRemove = new List<Recipe>();
    [Range(0f, 1f)]
    public float rushHoursMultipler = 0.33f;
    
    [HideInInspector]
    public bool kitchenIsClosing;
    /// <summary>
    /// Update does nothing until this is true. Init sets it to false.
    /// </summary>
    public bool active;
    public bool disallowRecipeTrigger;
    /// <summary>
    /// Simulated seconds since the serve period began. Update advances it, NextDay resets it, and
    /// LoadServeTime restores it.
    /// </summary>
    private float serveTime;
    /// <summary>
    /// Running total of every shift applied by MoveDailyRecipes.
    /// </summary>
    private float timeSkipped;
    public float ServeTime { get { return serveTime; } }
    private List<RecipeStart> forThisDayRecipesAdditional = new List<RecipeStart>();
    
    /// <summary>
    /// Offset added to the fame level's base chance of attaching a draw to an event. A value of
    /// exactly minus that base chance marks that an event was just assigned.
    /// </summary>
    public float increasedEventChance;
   
    /// <summary>
    /// Static, so it fires for every instance created through StartRecipe(Recipe).
    /// </summary>
    public static event System.Action<Recipe> OnRecipeStart;

    /// <summary>
    /// Raised only for ends that were scored, meaning ignoreScoresAndDiscard was false.
    /// </summary>
    public event System.Action<Recipes.RecipeScoreData> OnRecipeTrueEnd;
    /// <summary>
    /// Raised on every EndRecipe call, including discarded swaps.
    /// </summary>
    public System.Action<Recipes.RecipeScoreData> OnRecipeEnd;
    
    public event System.Action<int> RecipeUnlocked;
    
    #region Initialization
    private void Start()
    {
    }

    /// <summary>
    /// Queues the replacement start and ends the old instance as discarded: not failed, with no
    /// scoring, no history and no events other than OnRecipeEnd.
    /// </summary>
    public void SwitchRecipes(RecipeStart newRecipe, Recipe toReroll)
    {
        this.forThisDayRecipes.Add(newRecipe);
        this.EndRecipe(toReroll,false, null, -1, true, true, true);
    }

    /// <summary>
    /// Matches on template ID and elapsed currentTime, so two instances of the same recipe are told
    /// apart by how long they have been running.
    /// </summary>
    public static bool IsSameRecipe(RecipeStart rs, Recipe r)
    {
        return rs.recipe.ID == r.ID && rs.recipe.currentTime == r.currentTime;
    }
    
    /// <summary>
    /// Recipe templates load asynchronously in InitializeCoroutine, so Recipes is unusable until it
    /// completes.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        active = false;
        Game.SaveLoadManager.RegisterToSaveAsUnique(this);
        StartCoroutine(InitializeCoroutine());
    }
    /// <summary>
    /// Unregisters from the save system, balancing the registration made in Init.
    /// </summary>
    protected override void OnSingletonDestroy()
    {
        base.OnSingletonDestroy();
        Game.SaveLoadManager.UnregisterFromSave(this);
    }
    private IEnumerator InitializeCoroutine()
    {
        // Waits until the shared recipe configuration reports that it is initialized, since
        // GetRecipesByContentID depends on it.
        yield return new WaitUntil(() => Game.Configurations.Common.Recipes.Initialized);
        
        Recipes = Game.Configurations.Common.Recipes.GetRecipesByContentID(GameManager.Me.CurrentContentIDs);

        // For example, a highest ID of 70 gives 70 / 32 = 2, so three ints are allocated, and
        // recipe 70 sets bit 6 of element 2. With no recipes, a single zero int is allocated.
        var maxId = Recipes.Count > 0 ? Recipes.Max(d=>d.ID) /32 : 0;
        allRecipesBitMask = new int[maxId + 1];
        foreach (var rec in Recipes)
        {
            if (rec == null)
            {
                continue;
            }
            // Orders can be cancelled only in sandbox mode, and this flag is written onto the
            // shared template.
            rec.IsCancelable = GameManager.Me.GameState.HasFlag(GameState.Sandbox);
            var index = rec.ID / 32;
            // An index past the array falls back to element 0.
            if (index >= allRecipesBitMask.Length)
            {
                index = 0;
            }
            allRecipesBitMask[index] =
                allRecipesBitMask[index].SetBitToInt(rec.ID % 32, true);
        }
    }
    #endregion

    public bool SaveInDefaultSave { get { return false; } }
    public int SavePriority { get { return 107; } }

    public void OnNewGameStart()
    {
        disallowRecipeTrigger = false;
    }

    /// <summary>
    /// Returns 0 for an unknown ID rather than throwing.
    /// </summary>
    public float GetRecipeEstimatedTime(int recipeID)
    {
        Recipe r = Recipes.FirstOrDefault((r2) => r2.ID == recipeID);
        if (r != null)
            return r.EstimatedTime;
        return 0;
    }

    /// <summary>
    /// Returns a copy, so callers can change the list without touching the loaded templates.
    /// </summary>
    public List<Recipe> GetRecipes()
    {
        return new List<Recipe>(Recipes);
    }
    
    public void SetRecipes(Recipe[] incomingRecipeList)
    {
        
    }

    public List<Recipe> Recipes { get; private set; }

    #region General methods
    /// <summary>
    /// Seconds left in the serve period, or 0 when StandardTime is missing or the day is not in
    /// Serve. For example, a 600-second period at serveTime 250 leaves 350.
    /// </summary>
    private float GetRemainingServeTime()
    {
        float serveTime = 0;
        if (Game.CurrentClassicGameService.StandardTime != null &&
            Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime == DayTimeType.Serve)
        {
            serveTime = Game.CurrentClassicGameService.StandardTime.GetServePeriodTimeInSeconds() - this.serveTime;
        }

        return serveTime;
    }

    /// <summary>
    /// True when time remains after the delay but no pool entry fits: its estimate plus
    /// firstRecipeMax must be below the remaining time. For example, with 100 seconds left and
    /// firstRecipeMax 30, a pool whose shortest estimate is 70 gives 70 + 30 = 100, which is not
    /// below 100, so this is the last recipe.
    /// </summary>
    private bool IsLastRecipe(Recipe r, float recipeDelay, FameInfo fi)
    {
        float remainingTime = GetRemainingServeTime() - recipeDelay;

        return remainingTime > 0 && !availableRecipes.Any((d) => d.recipeTemplate.EstimatedTime + fi.firstRecipeMax < remainingTime);
    }

    /// <summary>
    /// True if any order is in today's history, queued, or active.
    /// </summary>
    private bool OneOrderAlreadySpawnedToday()
    {
        return PlayerStats.Me.recipesHistory.Any(d => d.dayNum == PlayerStats.Me.DayNum) || forThisDayRecipes.Count > 0 ||
               this.currentRecipes.Count > 0;
    }
    #endregion
    
    /// <summary>
    /// Draws one start from the pool without queueing it, or returns null. A delay between
    /// firstRecipeMin and firstRecipeMax is chosen first. Candidates must fit both the remaining
    /// intensity headroom and the serve time left after that delay. IntensityToIgnore is subtracted
    /// from the current load before the headroom is computed.
    /// </summary>
    public RecipeStart TryDrawRecipe(FameInfo fi, float IntensityToIgnore = 0)
    {
        float recipeDelay = Random.Range(fi.firstRecipeMin, fi.firstRecipeMax);

        float remainingTime = GetRemainingServeTime() - recipeDelay;

        float currentMaxIntensity = fi.maxDishIntensity;
        
        // During the rush window the fame level's rush-hour cap replaces the normal maximum.
        if (IsHigherIntensityPeriod(fi))
        {
            currentMaxIntensity = fi.rushHoursMaxIntensity;
        }

        var currentDishIntensity = this.CurrentDishIntensity - IntensityToIgnore;

        List<RecipeAvailability> possibleRecipes = new List<RecipeAvailability>();
        // The candidate source depends on the mode. With menu selection unlocked and no contest
        // being attended, only recipes on the current menu are used. On a contest day, only
        // contest recipes are used. Otherwise the whole pool is used. All three branches apply the
        // same intensity and time filters.
        if (Game.Services.TryGetService(out ClassicGameService classicGameService) &&
            classicGameService.MenuService.IsMenuSelectionUnlocked && GUIKitchen.Me.BasicCustomMenu.isAttendingContest != true)
        {
            possibleRecipes = this.availableRecipes.Where(d =>
                d.recipeTemplate.WorkloadIntensity <= currentMaxIntensity - currentDishIntensity &&
                d.recipeTemplate.EstimatedTime < remainingTime &&
                classicGameService.MenuService.MenuItemsManager.CurrentMenu.Contains(d.RecipeId)).ToList();
        }
        else if (EventsManager.Me.ContestDay)
        {
            var contestRecipesIDs = new List<int>();
            foreach (var contestRecipe in EventsManager.Me.GetContestRecipes())
            {
                contestRecipesIDs.Add(contestRecipe.ID);
            }
            possibleRecipes = this.availableRecipes.Where(d =>
                d.recipeTemplate.WorkloadIntensity <= currentMaxIntensity - currentDishIntensity &&
                d.recipeTemplate.EstimatedTime < remainingTime && contestRecipesIDs.Contains(d.recipeTemplate.ID)).ToList();
        }
        else
        {
            possibleRecipes = this.availableRecipes.Where(d =>
                d.recipeTemplate.WorkloadIntensity <= currentMaxIntensity - currentDishIntensity &&
                d.recipeTemplate.EstimatedTime < remainingTime).ToList();
        }

        if (possibleRecipes.Count > 0)
        {
            RecipeAvailability r = null;
            ProcessRecipesAvailability(possibleRecipes, out r);
            
            // The start time is absolute in serveTime seconds, so StartDailyRecipes fires it
            // recipeDelay seconds from now.
            RecipeStart newRecipeStart = new RecipeStart(r.RecipeId, serveTime + recipeDelay);
           
            return newRecipeStart;
        }

        return null;

    }

    /// <summary>
    /// Weighted pick. It starts from a uniformly random candidate, which stands only if no
    /// candidate has positive points. Otherwise a selector in [0, sum) walks the running totals.
    /// For example, with points 10, 5 and 0 and a selector of 12, the first total of 10 is too
    /// small and the second total of 15 picks the second entry.
    /// </summary>
    private void ProcessRecipesAvailability(List<RecipeAvailability> possibleRecipes, out RecipeAvailability recipeTemplate)
    {
        RecipeAvailability r = possibleRecipes.RandomElement();

        var consideredAvailable = possibleRecipes.Where(d => d.recipeAvailabilityPoints > 0).ToList();

        if (consideredAvailable.Count > 0)
        {
            var sumOfAvailability = consideredAvailable.Sum(d => d.recipeAvailabilityPoints);

            float selector = Random.Range(0f, sumOfAvailability);

            float sum = 0;

            for (int j = 0; j < consideredAvailable.Count; j++)
            {
                sum += consideredAvailable[j].recipeAvailabilityPoints;

                if (selector <= sum)
                {
                    r = consideredAvailable[j];
                    break;
                }
            }

            // The picked entry's points are split evenly over every other entry in the whole pool,
            // not only the candidates, and the picked entry drops to 0. For example, 12 points in
            // a pool of 4 gives each of the other three 4 points.
            if ((this.availableRecipes.Count > 1))
            {
                var availabilityToRedistribute = r.recipeAvailabilityPoints / (this.availableRecipes.Count - 1);

                r.recipeAvailabilityPoints = 0;

                for (int j = 0; j < this.availableRecipes.Count; j++)
                {
                    if (this.availableRecipes[j] != r)
                    {
                        this.availableRecipes[j].recipeAvailabilityPoints += availabilityToRedistribute;
                    }
                }
            }
        }

        recipeTemplate = r;
    }

    public DishComponentData FindComponent(int componentID)
    {
        var r =  components.FirstOrDefault(c => c.GeneratedID == componentID);
        if (r == null)
        {
                r = components.FirstOrDefault(c => c.GeneratedID == componentID);
        }
        return r;
    }

    /// <summary>
    /// Draws a start and decides its order type before queueing it. Contest days choose between
    /// standard and gourmet modifiers. Other days may make it the juror order or attach it to a
    /// random event that still needs a recipe.
    /// </summary>
    private bool DrawRecipe(FameInfo fi)
    {
        RecipeStart newRecipeStart = TryDrawRecipe(fi);
        if (newRecipeStart == null)
        {
            return false;
        }

        // Recovers the delay that TryDrawRecipe chose from the start's absolute time.
        float recipeDelay = newRecipeStart.time - serveTime;
        float remainingTime = GetRemainingServeTime() - recipeDelay;
        //Logic for Contest modifiers
        if (EventsManager.Me.ContestDay)
        {
            RecipeModifiers yelpMods = EventsManager.Me.GetYelperModifiers();
            RecipeModifiers gourmetMods = EventsManager.Me.GetGourmetModifiers();
            bool alreadyCriticOrder =
                PlayerStats.Me.recipesHistory.Any(d => d.dayNum == PlayerStats.Me.DayNum && d.scoredByCritic);
            bool anyIngredientRecipes = this.currentRecipes.Any(d => d.recipeModifiers.modifyComponentsQualities) ||
                                        this.forThisDayRecipes.Any(d => d.modifiers.modifyComponentsQualities);
            // The order stays standard if it is the first order of the day, if a critic has
            // already scored today, or if an order that modifies component qualities is already
            // active or queued.
            if (!this.OneOrderAlreadySpawnedToday() || alreadyCriticOrder || anyIngredientRecipes)
            {
                newRecipeStart.modifiers = yelpMods;
                newRecipeStart.modifiers.RecipeType = OrderType.Standard;
            }
            else
            {
                var longestRecipe = newRecipeStart.recipe;
                if (this.currentRecipes.Count > 0)
                {
                    // Picks the active recipe with the smallest RemainingTime. With none active,
                    // the new recipe itself is used.
                    longestRecipe = currentRecipes.Aggregate((x, y) =>
                        x.RemainingTime < y.RemainingTime ? x : y);
                }

                var timeRemainingAfterFirstEnd = remainingTime - longestRecipe.RemainingTime;
                var dishIntensityAfterFirtToEnd = this.CurrentDishIntensity - longestRecipe.WorkloadIntensity;
                var anyRecipesAvailableAfterFirstToEnd = this.availableRecipes.Any(d => dishIntensityAfterFirtToEnd + d.recipeTemplate.WorkloadIntensity < fi.maxDishIntensity && d.recipeTemplate.EstimatedTime < timeRemainingAfterFirstEnd);
                // Gourmet on a coin flip. It is also forced when no pool recipe would fit the
                // intensity cap and the remaining time after that recipe ends.
                if (Random.value > 0.5f || !anyRecipesAvailableAfterFirstToEnd)
                {
                    newRecipeStart.modifiers = gourmetMods;
                    newRecipeStart.modifiers.RecipeType = OrderType.Gourmet;
                }
                else
                {
                    newRecipeStart.modifiers = yelpMods;
                    newRecipeStart.modifiers.RecipeType = OrderType.Standard;
                }
            }
        }
        else
        {
            bool isJuror = false;
            if (EventsManager.Me.IsJurorDay)
            {
                JurorExam action = EventsManager.Me.GetJurorAction();
                
                if (action != null && action.GetRecipe() == null)
                {
                    
                    bool assignHere = false;
                    // A juror assignment deferred by the previous draw is used now, whatever the
                    // timing.
                    if (isJurorNext)
                    {
                        isJurorNext = false;
                        assignHere = true;
                    }
                    else
                    {
                        float jurorTime = action.JurorOffsetInGameSeconds;
                        // Assign when the juror offset falls inside this recipe's estimated run
                        // from the current serveTime, or when this is the last recipe that fits.
                        // If no order has spawned yet today, the assignment is deferred to the
                        // next draw.
                        if ((serveTime < jurorTime && serveTime + newRecipeStart.recipe.EstimatedTime > jurorTime)  || IsLastRecipe(newRecipeStart.recipe, recipeDelay, fi) )
                        {
                            if (OneOrderAlreadySpawnedToday())
                            {
                                assignHere = true;
                            }
                            else
                            {
                                isJurorNext = true;
                            }
                        }
                    }

                    if (assignHere)
                    {
                        EventsManager.Me.SetJurorRecipe(newRecipeStart);
                        isJuror = true;
                    }
                }
            }

            // Event assignment is considered only for non-juror draws, after the first order of
            // the day.
            if (isJuror == false && EventsManager.Me.AnyEventsWithoutRecipes && this.OneOrderAlreadySpawnedToday())
            {
                // Cooldown after an assignment: the draw right after one only resets the offset to
                // 0. For example, with a base of 0.2 and an increase of 0.1, a miss raises the
                // next chance to 0.3. A hit sets the offset to -0.2, so the next draw skips, and
                // the one after rolls at 0.2 again.
                if (increasedEventChance == -fi.eventBaseAssignChance)
                {
                    increasedEventChance = 0;
                }
                else
                {
                    if (Random.value < fi.eventBaseAssignChance + increasedEventChance)
                    {
                        EventsManager.Me.SetRecipeToRandomEvent(newRecipeStart);
                        increasedEventChance = -fi.eventBaseAssignChance;

                    }
                    else
                    {
                        increasedEventChance += fi.eventAssignIncrease;
                    }

                }
            }
        }

        if (newRecipeStart != null)
        {
            this.forThisDayRecipes.Add(newRecipeStart);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Strict window: serveTime must lie after RushHoursOffset and before RushHoursOffset +
    /// RushHoursTime.
    /// </summary>
    private bool IsHigherIntensityPeriod(FameInfo fi)
    {
        return fi.RushHoursOffset < serveTime &&
                       fi.RushHoursOffset + fi.RushHoursTime > serveTime;
    }

    /// <summary>
    /// Restarts an order's timer. Outside sandbox, it unlocks an achievement when the reset happens
    /// within 10 seconds of the estimate or within the first 10 seconds.
    /// </summary>
    public void ResetRecipeTime(Recipe toReset)
    {
        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            if (toReset.EstimatedTime - toReset.currentTime <= 10f)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("RESET_10SEC_END");
            }
            if (toReset.currentTime < 10f)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("RESET_10SEC_START");
            }
        }
        toReset.currentTime = 0f;
    }

    /// <summary>
    /// Extends every active order that is not already in overtime. Orders in overtime keep their
    /// estimate.
    /// </summary>
    public void AddTimeToCurrentRecipes(float toAdd)
    {
        foreach (Recipe currentRecipe in currentRecipes)
        {
            if (!currentRecipe.IsInOvertime)
                currentRecipe.EstimatedTime += toAdd;
        }
        
        if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            if (currentRecipes.Count > 2)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement("ENHANCER");
            }
        }
    }

    private void Update()
    { 

        // Bails out until the game manager, stands and time service exist, the manager is active,
        // and a simulation tick occurred this frame.
        if (GameManager.Me == null)
        {
            return;
        }

        if (Game.KitchenServices.Stands == null ||
            Game.CurrentClassicGameService == null ||
            Game.CurrentClassicGameService.StandardTime == null)
            return;

        if (this.active == false)
            return;

        if (Game.KitchenServices.Stands.SimTick == false)
            return;

        // Time advances only during Serve or Clean, unless the first-play tutorial is running.
        if (Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime != DayTimeType.Serve && 
            Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime != DayTimeType.Clean && 
            !FirstPlayTutorial.Active)
            return;
        
        serveTime += Game.KitchenServices.Stands.SimTickTime;

		toRemove.Clear();

		// New orders spawn only during Serve, outside sandbox, and while recipe triggering is
		// allowed.
		if (!GameManager.Me.GameState.HasFlag(GameState.Sandbox) &&
		    this.disallowRecipeTrigger == false &&
		    Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime == DayTimeType.Serve)
		{
			var fi = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);

			// Queued starts take precedence: while any are pending, no new order is drawn this
			// tick.
			if (this.forThisDayRecipes.Count > 0)
			{
				StartDailyRecipes();
			}
			else if (!kitchenIsClosing)
			{
				float minIntensity = fi.minDishIntensity;

				if (IsHigherIntensityPeriod(fi))
				{
					minIntensity = fi.rushHoursMinIntensity;
				}

				// A draw happens only when the current load is below the minimum, and DrawRecipe
				// runs only in that case. In the tutorial, a draw also requires no active order.
				if ((!FirstPlayTutorial.Active || (FirstPlayTutorial.Active && currentRecipes.Count == 0)) &&
			    	CurrentDishIntensity < minIntensity && !DrawRecipe(fi))
				{
					// When a draw fails on a juror day whose recipe times are unconstrained, a
					// critic order is forced once the exam ends. Otherwise the day goes straight
					// to cleaning if nothing is active, or is marked as closing so it can finish
					// the orders in progress.
					if (EventsManager.Me.IsJurorDay &&
					    Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained == false)
					{
						Game.Coroutines.StartCoroutine(ForceCriticRecipe());
					}
					else
					{
						if (currentRecipes.Count == 0)
						{
							Game.CurrentClassicGameService.StandardTime.SkipToCleaning();
						}
						else
						{
							kitchenIsClosing = true;
						}
					}
				}
			}
			else
			{
				if (kitchenIsClosing && currentRecipes.Count == 0)
				{
					Game.CurrentClassicGameService.StandardTime.SkipToCleaning();
				}
			}
		}

		// Per-recipe timers. Once the day reaches Clean, every active order fails.
		foreach (Recipe rec in currentRecipes)
		{
            if (Game.CurrentClassicGameService.StandardTime.currentDayTime == DayTimeType.Clean)
            {
                this.EndRecipeWithFailure(rec, false);
            }
            // Timers run only when recipe time is constrained.
            if (Game.CurrentClassicGameService.StandardTime.IsRecipeTimeConstrained != false)
            {
                rec.currentTime += Game.KitchenServices.Stands.SimTickTime;
                // At or below zero remaining time, an order either enters overtime, which notifies
                // once, or fails if overtime is not allowed.
                if (rec.RemainingTime <= 0 && rec.timeStage != RecipeTimeStage.OVERTIME)
                {
                    if (rec.overtimeAllowed)
                    {
                        rec.timeStage = RecipeTimeStage.OVERTIME;
                        GUIKitchen.Me.notifications.Notify(NotificationType.OvertimeOrder, rec);
                    }
                    else
                    {
                        this.EndRecipeWithFailure(rec, false);
                    }
                }
                else if (rec.RemainingTime > 0 && rec.RemainingTime <= 60f && rec.timeStage != RecipeTimeStage.NEAR_END)
                {
                    rec.timeStage = RecipeTimeStage.NEAR_END;
                    GUIKitchen.Me.notifications.Notify(NotificationType.NearEndOrder, rec);
                }

                // Overtime lasts until RemainingTime reaches minus the player's backup time. For
                // example, with 30 backup seconds an overtime order fails 30 seconds past its
                // estimate.
                var overtimeFailureLimit = -PlayerStats.Me.recipeBackupTime;
                if (rec.timeStage == RecipeTimeStage.OVERTIME && rec.RemainingTime <= overtimeFailureLimit)
                {
                    this.EndRecipeWithFailure(rec, false);
                }
            }
        }

		


		// Failed orders end here as failed and scored, after the loop, so currentRecipes is not
		// changed while it is being enumerated.
		foreach (Recipe toRemoveItem in toRemove)
		{
			this.EndRecipe(toRemoveItem, true);
		}
	}
    
    /// <summary>
    /// Waits for the juror exam to finish, then forces a critic order only if no recipe was scored
    /// by the juror today.
    /// </summary>
    private IEnumerator ForceCriticRecipe()
    {
        yield return EventsManager.Me.WaitUntilExamFinished();
        if (!PlayerStats.Me.recipesHistory.Any(d => d.dayNum == PlayerStats.Me.DayNum && d.scoredByJuror))
        {
            ForceDrawCriticRecipe();
        }
    }

	/// <summary>
	/// Drops today's queue and fails every active order immediately. Iterating over a copy is
	/// needed because each instant failure removes the order from currentRecipes.
	/// </summary>
	public void FinishDay()
	{
		forThisDayRecipes.Clear();
		Recipe[] copied = new Recipe[currentRecipes.Count];
		currentRecipes.CopyTo(copied);
		foreach (Recipe rec in copied)
		{
			EndRecipeWithFailure(rec, true);
		}
	}

    /// <summary>
    /// Orders in checkout are left alone. Otherwise the order is marked FAILURE and a cancellation
    /// is notified. With instant set, it is ended and scored at once. Without it, the order is
    /// queued in toRemove, which Update drains after its per-recipe loop.
    /// </summary>
    public void EndRecipeWithFailure(Recipe r, bool instant = false)
    {
        if (r.duringCheckout)
        {
            return;
        }
        r.timeStage = RecipeTimeStage.FAILURE;
        PlayerStats.Me.shouldSetNewTime = true;
        GUIKitchen.Me.notifications.Notify(NotificationType.CancelledOrder, r);
        if (instant)
        {
            EndRecipe(r, true, null, -1, false, false, true);
        }
        else
        {
            this.toRemove.Add(r);
        }
        
    }

    /// <summary>
    /// Clears the category lists and today's queue. The availability pool and active orders are
    /// kept.
    /// </summary>
    public void ResetRecipes()
    {
        upgradedRecipes.Clear();
        knownRecipes.Clear();
        lockedRecipes.Clear();
        forThisDayRecipes.Clear();
    }

    /// <summary>
    /// Rebuilds the category lists from the ID lists in player stats. Upgraded is checked first, so
    /// an upgraded ID never counts as known. A recipe is listed as locked only if it is in neither
    /// list and is not the UpgradeID target of another recipe.
    /// </summary>
    public void RefreshRecipesLists(bool withDailyRecipes = true)
    {
        upgradedRecipes.Clear();
        knownRecipes.Clear();
        lockedRecipes.Clear();
        forThisDayRecipes.Clear();
        // The pool is seeded with default points only when it is empty, so weights already loaded
        // by LoadAvailability survive a refresh.
        bool shouldReinitializeAvailableRecipes = this.availableRecipes.Count == 0;
        foreach (var r in this.Recipes)
        {
            if (PlayerStats.Me.upgradedRecipes.Contains(r.ID))
            {
                upgradedRecipes.Add(r);
            }
            else if (PlayerStats.Me.knownRecipes.Contains(r.ID))
            {
                knownRecipes.Add(r);
                if (shouldReinitializeAvailableRecipes)
                {
                    this.availableRecipes.Add(new RecipeAvailability(r));
                }

                if (withDailyRecipes)
                {
                    // Restores at most one saved start per known recipe, the first one whose id
                    // matches, and keeps its saved time and modifiers.
                    RecipeStart fromSave = PlayerStats.Me.thisDayRecipes.Find((re => re.id == r.ID));
                    if (fromSave != null)
                    {
                        RecipeStart newStart = new RecipeStart(r, fromSave.time);
                        newStart.modifiers = fromSave.modifiers;
                        this.forThisDayRecipes.Add(newStart);
                    }
                }
            }
            else if (!this.Recipes.Any(p => p.UpgradeID == r.ID))
            {
                lockedRecipes.Add(r);
            }
        }
    }
    /// <summary>
    /// Requires a known recipe that has an upgrade. Returns the upgrade template whenever those
    /// hold, even if unlocking it fails, and null otherwise. The state changes below happen only
    /// when the unlock succeeds.
    /// </summary>
    public Recipe UpgradeRecipe(Recipe r, bool payCP = true, bool notifyProducts = true, bool notifyRecipe = true)
    {
        if (knownRecipes.Contains(r) && r.UpgradeID != -1)
        {
            Recipe recipeUpgrade = this.GetRecipeTemplate(r.UpgradeID);
            if (UnlockRecipe(recipeUpgrade, payCP, notifyProducts, notifyRecipe))
            {
                var originalAvailability = this.availableRecipes.FirstOrDefault(rec => rec.RecipeId == r.ID);
                var upgradedAvailability =
                    this.availableRecipes.FirstOrDefault(rec => rec.RecipeId == recipeUpgrade.ID);

                // The upgrade's new entry inherits the original's weight in place of the default,
                // and the original entry leaves the pool.
                if (originalAvailability != null && upgradedAvailability != null)
                {
                    upgradedAvailability.recipeAvailabilityPoints = originalAvailability.recipeAvailabilityPoints;

                    this.availableRecipes.Remove(originalAvailability);
                }

                upgradedRecipes.Add(r);
                knownRecipes.Remove(r);
                if (currentRecipes.Any(cr => cr.ID == r.ID))
                {
                    // Active orders of the old recipe are all ended unscored first. They are then
                    // restarted from the upgrade with the same estimate, elapsed time and stage,
                    // and without a new-order notification.
                    var recipesToReplace = currentRecipes.Where(cr => cr.ID == r.ID).ToList();
                    foreach (var recipe in recipesToReplace)
                    {
                        EndRecipe(recipe, false, null, -1, false, false, true).Process(false);
                    }
                    foreach (var recipe in recipesToReplace)
                    {
                        var newRecipe = StartRecipe(recipeUpgrade, recipe.EstimatedTime, false);
                        newRecipe.currentTime = recipe.currentTime;
                        newRecipe.timeStage = recipe.timeStage;
                    }
                }
                if (this.forThisDayRecipes.Any(cr => cr.recipe.ID == r.ID))
                {
                    // Queued starts are retargeted to the upgrade template and keep their times.
                    foreach (var recipeStart in this.forThisDayRecipes.Where(cr => cr.recipe.ID == r.ID))
                    {
                        recipeStart.recipe = recipeUpgrade;
                    }
                }

                if (OnRecipeUpgrade != null)
                {
                    OnRecipeUpgrade.Invoke();
                }

                AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.DishUpgrade, null);
            }
            return recipeUpgrade;
        }
        return null;
    }

    /// <summary>
    /// Proceeds when unlocking is free, or when the recipe reports it can be unlocked. Returns
    /// false, changing nothing, for a recipe that is already known.
    /// </summary>
    public bool UnlockRecipe(Recipe r, bool payCP = true, bool notifyProducts = false, bool notifyRecipe = false)
    {
        if ((payCP && r.CanBeUnlocked()) || !payCP)
        {
            if (!knownRecipes.Contains(r))
            {

                knownRecipes.Add(r);
                // New recipes enter the pool with the default 10 points.
                this.availableRecipes.Add(new RecipeAvailability(r));
                lockedRecipes.Remove(r);

                AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.DishUnlocked, null);
                
                if (payCP)
                {
                    if (SkillSystem.TryGetSkillStatic<BetterRecipePrices>(out var skill))
                    {
                        // The cost is negated and scaled by the skill, then rounded. For example,
                        // an UnlockCost of 50 with a multiplier of 0.8 deducts 40 points.
                        PlayerStats.Me.AddCookingPoints((int)Math.Round(-r.UnlockCost * skill.GetMultipler()));
                    }
                    else
                    {
                        PlayerStats.Me.AddCookingPoints((int)Math.Round(-r.UnlockCost * 1f));
                    }
                }

                TemporalSingleton<ProductsManager>.Me.UnlockProducts(r.GetRecipeNeededProducts(), notifyProducts);

                // The unlock announcement is skipped in sandbox, baking and shelter modes, in the
                // tutorial and in cooking school.
                if (notifyRecipe == true && 
                    !GameManager.Me.GameState.HasFlag(GameState.Sandbox) && 
                    !GameManager.Me.GameState.HasFlag(GameState.Baking) &&
                    !GameManager.Me.GameState.HasFlag(GameState.Shelter) &&
                    !FirstPlayTutorial.Active &&
                    !CookSchoolManager.Active)
                {
                    EventsManager.Me.CreateIntercomCustomEvent("EVENT_RECIPE_UNLOCKED", Intercom.Speaker.Cook,
                        Intercom.Attitude.Positive, new string[] {Localization.Get(r)});
                }

                RecipeUnlocked?.Invoke(r.ID);
                
                return true;
            }
        }
        return false;
    }

    public Recipe StartRecipe(int id, float customEstimatedTime = -1, bool shouldNotify = true)
    {
        return StartRecipe(GetRecipeTemplate(id), customEstimatedTime, shouldNotify);
    }

    /// <summary>
    /// Null modifiers leave the instance as StartRecipe(Recipe) created it. Otherwise the estimate
    /// is scaled by timeModifier.
    /// </summary>
    private void applyRecipeModifiers(Recipe r, RecipeModifiers mod)
    {
        if (mod != null)
        {
            r.recipeModifiers = mod;

            float originalEstimatedTime = r.EstimatedTime;
            r.EstimatedTime *= r.recipeModifiers.timeModifier;
            // Only the time removed or added by the modifier shifts later daily orders. For
            // example, estimate 100 with modifier 0.8 becomes 80, delta 20, and starts from index 1
            // on move 20 seconds earlier; with modifier 1.2 they move 20 seconds later.
            float delta = originalEstimatedTime * Mathf.Abs(1 - r.recipeModifiers.timeModifier);
            if (r.recipeModifiers.timeModifier < 1)
            {
                MoveDailyRecipes(-delta, 1);
            }
            else
            {
                MoveDailyRecipes(delta, 1);
            }
        }
    }

    /// <summary>
    /// Forces a critic order regardless of intensity or remaining time. It is drawn from the
    /// menu-filtered pool or from the whole pool, and the weighted pick also redistributes points.
    /// </summary>
    public void ForceDrawCriticRecipe()
    {
        FameInfo fi = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);

        float recipeDelay = Random.Range(fi.firstRecipeMin, fi.firstRecipeMax);
        List<RecipeAvailability> availability = new List<RecipeAvailability>();
        if (Game.Services.TryGetService(out ClassicGameService classicGameService) &&
            classicGameService.MenuService.IsMenuSelectionUnlocked && GUIKitchen.Me.BasicCustomMenu.isAttendingContest != true)
        {
            availability = availableRecipes.Where(d => classicGameService.MenuService.MenuItemsManager.CurrentMenu.Contains(d.RecipeId)).ToList();
        }
        else
        {
            availability = availableRecipes;
        }
        RecipeAvailability r = null;
        ProcessRecipesAvailability(availability, out r);

        if (r.IsNull())
        {
            Debug.LogError("Recipe template is null, early return");
            return;
        }
        // The initializer writes into the RecipeModifiers instance that the constructor creates,
        // setting it to critic with component-quality scoring.
        RecipeStart criticRecipe = new RecipeStart(r.RecipeId, serveTime + recipeDelay)
        {
            modifiers =
            {
                RecipeType = OrderType.Critic,
                modifyComponentsQualities = true,
            }
        };
        EventsManager.Me.SetJurorRecipe(criticRecipe);

        // Queued and then started at once, so the scheduled time is never waited for.
        // StartDailyRecipes later removes it because it is marked started.
        forThisDayRecipes.Add(criticRecipe);

        float customEstimatedTime = -1;
        StartRecipe(criticRecipe, customEstimatedTime);
    }

    /// <summary>
    /// Creates the live instance for a scheduled start and replaces the start's recipe reference
    /// with it, so that later matches by reference see the instance.
    /// </summary>
    public Recipe StartRecipe(RecipeStart startInfo, float customEstimatedTime = -1)
    {
        startInfo.started = true;
        startInfo.recipe = StartRecipe(startInfo.recipe, customEstimatedTime);
        if (startInfo.modifiers != null)
            this.applyRecipeModifiers(startInfo.recipe, startInfo.modifiers);
        else
            startInfo.recipe.recipeModifiers = null;

        TemporalSingleton<BankruptManager>.Me.CheckConditionsAndExecute();

        if (!EventsManager.Me.ContestDay)
        {
            bool juror = false;
            if (EventsManager.Me.IsJurorDay)
            {
                RecipeStart jurorRecipe = EventsManager.Me.GetJurorRecipe();
                if (jurorRecipe != null)
                {
                    // Reference equality: only the exact start registered as the juror recipe is
                    // flagged.
                    if (jurorRecipe == startInfo)
                    {
                        startInfo.recipe.IsJurorRecipe = true;
                        juror = true;
                    }
                }
            }

            if (juror == false)
            {
                // Events are matched by saveID, which is built from the recipe ID and the
                // scheduled time. Only when exactly one ongoing event matches do its
                // recipe-needing actions receive this started entry.
                List<BaseCsimEvent> listToRemove = EventsManager.Me._currentOngoingEvents
                    .Where(d => d.actions.Any(p => p.needsRecipe && p.GetRecipe() != null && p.GetRecipe().saveID == startInfo.saveID)).ToList();
                if (listToRemove.Count == 1)
                {
                    listToRemove.First().actions.ForEach(d =>
                    {
                        if (d.needsRecipe)
                        {
                            d.SetRecipe(startInfo);
                        }
					});
                }
            }
        }

        return startInfo.recipe;
    }

    /// <summary>
    /// Returns null for a null template. Otherwise it clones the template, clears modifiers, and
    /// overrides the estimate only when customEstimatedTime is 0 or more, so the default -1 keeps
    /// the template's estimate.
    /// </summary>
    public Recipe StartRecipe(Recipe recipe, float customEstimatedTime = -1, bool shouldNotify = true)
    {
        if (recipe != null)
        {
            Recipe newInstance = recipe.GetInstance();
            newInstance.ShouldDiscardNotification = !shouldNotify;
            newInstance.recipeModifiers = null;
            if (customEstimatedTime >= 0)
            {
                newInstance.EstimatedTime = customEstimatedTime;
            }

            currentRecipes.Add(newInstance);
            if (GUIKitchen.Me != null)
            {
                TVUI.CreateOrder(newInstance);
            }

            HintorialRecipe(newInstance);
            if (shouldNotify)
            {
                GUIKitchen.Me.notifications.Notify(NotificationType.NewOrder, newInstance);
            }
            // The stage is set after the notifications, just before OnRecipeStart subscribers run.
            newInstance.timeStage = RecipeTimeStage.STARTED;
            OnRecipeStart?.Invoke(newInstance);
            return newInstance;
        }

        return null;
    }

    /// <summary>
    /// Starts each queued entry whose time has come, provided its estimate fits in the rest of the
    /// serve period; entries that no longer fit are dropped. Removal is deferred until after the
    /// loop because the list is being enumerated.
    /// </summary>
    private void StartDailyRecipes()
    {
        if (GameManager.Me.GameState.HasFlag(GameState.Sandbox))
        {
            return;
        }
        
        // Nullable: without StandardTime the remaining time is null, the lifted comparison below
        // is false, and each due entry is dropped.
        float? serveStageTime = Game.CurrentClassicGameService.StandardTime?.GetServePeriodTimeInSeconds();
        
        List<RecipeStart> forToRemove = new List<RecipeStart>();
        foreach (RecipeStart rs in forThisDayRecipes)
        {
            if (rs.started == false && rs.time <= serveTime)
            {
                float? remainingServeTime = serveStageTime - serveTime;
                if (rs.recipe.EstimatedTime <= remainingServeTime)
                {
                    float customEstimatedTime = -1;
                    rs.recipe = this.StartRecipe(rs, customEstimatedTime);
                    
                    if (EventsManager.Me.ContestDay && rs.modifiers.modifyComponentsQualities)
                    {
                        EventsManager.Me.CreateIntercomCustomEvent("EVENT_CONTEST_GOURMET_SCORING", Intercom.Speaker.Manager, Intercom.Attitude.Neutral);
                    }
                    var fi = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);
                    if (PlayerStats.Me.fameLevel > 0)
                    {
                        if (PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FirstStarEarned))
                        {
                            // The projection adds the recipe's base fame gain times fameAdd[0] to
                            // the current fame. A projection at or below the level minimum while
                            // already below it announces how much is missing; for example, minFame
                            // 100 with fame 80 announces 20. Otherwise the last-chance warning is
                            // given.
                            if (PlayerStats.Me.fame + ((rs.recipe.BaseFameGain)*(fi.fameAdd[0])) <= fi.minFame)
                            {
                                if (PlayerStats.Me.fame < fi.minFame)
                                {
                                    int targetFame = fi.minFame - PlayerStats.Me.fame;
                                    EventsManager.Me.CreateIntercomCustomEvent("EVENT_FAME_STAR_REGAIN",Intercom.Speaker.Manager,Intercom.Attitude.Neutral,new []{targetFame.ToString()});
                                }
                                else if(PlayerStats.Me.fame + ((rs.recipe.BaseFameGain)*(fi.fameAdd[0])) <= fi.minFame && 
                                        PlayerStats.Me.fame >= fi.minFame)
                                {
                                    EventsManager.Me.CreateIntercomCustomEvent("EVENT_FAME_STAR_LAST_CHANCE",Intercom.Speaker.Manager,Intercom.Attitude.Neutral);
                                }


                            }

                        }
                    }
                }
                else
                {
                    forToRemove.Add(rs);
                }
            }
        }

        foreach (RecipeStart rs in forToRemove)
        {
            forThisDayRecipes.Remove(rs);
        }

        // Started entries leave the queue. They now live in currentRecipes.
        forThisDayRecipes.RemoveAll(r => r.started);
    }

    private void HintorialRecipe(Recipe r)
    {
    }
    #region Availability
    /// <summary>
    /// Serializable pair of recipe ID and weight, used to persist the pool.
    /// </summary>
    [Serializable]
    public class AvailabilitySave
    {
        public int recipeID;
        public float avPoints;

        public AvailabilitySave(int id, float value)
        {
            this.recipeID = id;
            this.avPoints = value;
        }
    }

    /// <summary>
    /// One weighted pool entry. RecipeId is -1 when no template is set.
    /// </summary>
    [Serializable]
    public class RecipeAvailability
    {
        public Recipe recipeTemplate;

        public int RecipeId => this.recipeTemplate != null ? this.recipeTemplate.ID : -1;
        public float recipeAvailabilityPoints;

        public RecipeAvailability(Recipe r)
        {
            this.recipeTemplate = r;
            // Default weight for a newly known recipe.
            this.recipeAvailabilityPoints = 10;
        }

        public RecipeAvailability(Recipe r, float points)
        {
            this.recipeTemplate = r;
            this.recipeAvailabilityPoints = points;
        }
    }

    /// <summary>
    /// One save per pool entry, so dish-of-the-day copies are saved separately.
    /// </summary>
    public List<AvailabilitySave> GetAvailability()
    {
        List<AvailabilitySave> result = new List<AvailabilitySave>();

        foreach (var availabilityData in this.availableRecipes)
        {
            result.Add(new AvailabilitySave(availabilityData.RecipeId, availabilityData.recipeAvailabilityPoints));
        }

        return result;
    }

    public void LoadServeTime(float newTime)
    {
        this.serveTime = newTime;
    }

    /// <summary>
    /// Rebuilds the pool from a save. knownRecipes must already be filled, since IDs not in both
    /// Recipes and knownRecipes are skipped. Several saved entries for the same ID merge into one
    /// that keeps the largest weight; for example, saved weights of 10 and 25 leave a single entry
    /// at 25.
    /// </summary>
    public void LoadAvailability(List<AvailabilitySave> savedAvailability)
    {
        this.availableRecipes.Clear();
        foreach (var avSave in savedAvailability)
        {
            if (this.Recipes.Any(p => p.ID == avSave.recipeID) && knownRecipes.Any(p => p.ID == avSave.recipeID))
            {
                var recipe = knownRecipes.FirstOrDefault(p => p.ID == avSave.recipeID);
                var availabilityData =
                    this.availableRecipes.Find((recipeAvailabilityData => recipeAvailabilityData.RecipeId == avSave.recipeID));

                if (recipe != null)
                {
                    if (availabilityData != null)
                    {
                        availabilityData.recipeAvailabilityPoints =
                            Mathf.Max(availabilityData.recipeAvailabilityPoints, avSave.avPoints);
                    }
                    else
                    {
                        this.availableRecipes.Add(new RecipeAvailability(recipe, avSave.avPoints));

                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Passes the objects, predicate, label function and completion callback to Hintorial as one
    /// argument set.
    /// </summary>
    private void HintorialPhase(HintorialType phase, List<object> objects, Predicate<object> predicate,
        Func<object, string> labelFunc, System.Action onComplete)
    {
        Hintorial.Me.Raise(phase, new HintorialArgs()
        {
            predicateObjectsList = objects,
            predicate = predicate,
            labelFunc = labelFunc,
            listCompleteCallback = onComplete
        });
    }

    /// <summary>
    /// Ends an order. It can remove the instance from the active list and the TV, optionally score
    /// it, and raise the end events. Failed, container and custom stars feed scoring;
    /// ignoreScoresAndDiscard skips all rewards; discard scores but keeps the order out of history.
    /// </summary>
    public RecipeScoreData EndRecipe(Recipe r, bool failed, Container c = null, int customStars = -1,
        bool ignoreScoresAndDiscard = false, bool discard = false, bool removeFromCurrent = true)
    {
        RecipeScoreData scoreData = new RecipeScoreData(r);
        if (removeFromCurrent)
        {
            currentRecipes.Remove(r);
            TVUI.RemoveOrder(r);
            r.timeStage = RecipeTimeStage.ENDED;
        }

        if (customStars != -1)
        {
            scoreData.stars = customStars;
        }
        // When nothing is active but starts are still queued far ahead, the whole queue is pulled
        // earlier so the oldest start lands one random delay from now. Level-0 fame settings are
        // used for this. For example, at serveTime 100 with the oldest start at 400, a delay of 20
        // and a max of 30, the shift is -280 and the oldest start becomes 120.
        if (forThisDayRecipes.Count > 0 && currentRecipes.Count == 0)
        {
            FameInfo fi = Constants.Me.GetFameLevelInfo(0);
            float oldestRecipeTime = forThisDayRecipes.Min(p => p.time);
            float recipeDelay = Random.Range(fi.firstRecipeMin, fi.firstRecipeMax);
            float spentTime = serveTime - oldestRecipeTime + recipeDelay;
            if (-spentTime > fi.firstRecipeMax)
            {
                MoveDailyRecipes(spentTime, 0);
                StartDailyRecipes();
            }
        }

        if (ignoreScoresAndDiscard == false)
        {
            bool refund = false;
            if (SkillSystem.TryGetPerkStatic<Refund>(out var perk))
            {
                refund = perk.IsUnlock;
            }
            
            scoreData = RecipeScoreCalculator.CalculateRecipeScore(r, c, failed, refund);

            if (SkillSystem.TryGetSkillStatic<BetterFameOnStrike>(out var fameSkill))
            {
                fameSkill.ReportEndRecipe(scoreData.stars);
            }
            
            float menuExpRewardMultipler = 1;
            float menuFameRewardMultipler = 1;
            // Each promotion flag in the menu view sets one reward multiplier to the configured
            // value. Without a menu service, both stay 1.
            if (Game.Services.TryGetService(out ClassicGameService classicService) && classicService.MenuService != null)
            {
                var configMultipler = Game.Configurations.MenuSelectionSettings.RewardsMultiplier;
                if (GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.PromotedProductsInfoGroups[(int)ProductPromotionLevel.Fame].IsPromoted)
                {
                    menuExpRewardMultipler = configMultipler;
                }
                if (GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.PromotedProductsInfoGroups[(int)ProductPromotionLevel.Cooking].IsPromoted)
                {
                    menuFameRewardMultipler = configMultipler;
                }
            }
            

            // Cooking points are granted only to orders that carried modifiers. Scheduled starts
            // always have modifiers from the RecipeStart constructor, while direct StartRecipe
            // calls clear them.
            if (r.recipeModifiers != null)
            {
                if (SkillSystem.TryGetSkillStatic<BetterCookingPointGrantsFromRecipes>(out var skill))
                {
                    PlayerStats.Me.AddCookingPoints((int)(scoreData.expDelta * menuExpRewardMultipler * skill.GetMultipler()));
                }
                else
                {
                    PlayerStats.Me.AddCookingPoints((int)(scoreData.expDelta *  menuExpRewardMultipler));
                }
            }
            
            
            // The cast truncates toward zero. For example, a fame delta of -3.5 applies -3, and an
            // exp delta of 7 at 1.5 grants 10.
            PlayerStats.Me.ChangeFame((int)((scoreData.fameDelta) * menuFameRewardMultipler));
            
            if (!discard)
            {
                var history = scoreData.GetRecipeHistory();
                PlayerStats.Me.recipesHistory.Add(history);

                if (!failed)
                    AchievementsManager.Me.ExecuteEvent(AchievementsManager.Action.RecipeDone, history);
            }

            OnRecipeTrueEnd?.Invoke(scoreData);
        }
        GUINotificationsPanel.Me?.CheckForOvertime(r);

        this.OnRecipeEnd?.Invoke(scoreData);
        
        return scoreData;
    }

    /// <summary>
    /// Chooses today's dish from known recipes that fit within maxTime. With menu selection
    /// unlocked, the candidates are the active menu picks instead. Yesterday's dish is excluded, so
    /// a single candidate equal to it leaves no dish. The chosen dish gets extra pool entries,
    /// which multiplies its draw chance.
    /// </summary>
    public void GetDishOfTheDay(float maxTime)
    {
        this.RemoveDishesOfDAyWithoutHighestAvailability();
        List<Recipe> list = this.knownRecipes.Where(p => p.EstimatedTime < maxTime).ToList();

        if (Game.Services.TryGetService(out ClassicGameService classicService) && classicService.MenuService != null && classicService.MenuService.IsMenuSelectionUnlocked)
        {
            // With the ManagersTrust perk and a dish chosen in the menu, that dish is used
            // directly with a single pool entry and no announcement.
            if (SkillSystem.TryGetPerkStatic<ManagersTrust>(out var skill) && skill.IsUnlock && GUIRecipeMenuSelectedRecipe.DishesOfDayID != -1)
            {
                var availability = new RecipeAvailability(GetRecipeTemplate(GUIRecipeMenuSelectedRecipe.DishesOfDayID),
                    Constants.Me.DishesOfDayAvailabilityPoints);
                this.availableRecipes.Add(availability);

				dishDelDia = GetRecipeTemplate(GUIRecipeMenuSelectedRecipe.DishesOfDayID);
				return;
            }

            list.Clear();
            foreach (var selectedRecipe in GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.SelectedRecipesPanel.CurrentlySelectedRecipes)
            {
                if (selectedRecipe.IsActive)
                {
                    list.Add(this.GetRecipeTemplate(selectedRecipe.RecipeID));
                }
            }
        }
        if (dishDelDia != null)
        {
        	list = list.Where(p => p.ID != dishDelDia.ID).ToList();
        }

        if (list.Count() > 0)
        {
        	dishDelDia = list.RandomElement();
            if (!PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FirstDishOfTheDay))
            {
                EventsManager.Me.CreateIntercomCustomEvent("EVENT_RECIPE_OF_THE_DAY_FIRST", Intercom.Speaker.Manager, Intercom.Attitude.Neutral, shouldBeEnqueued: true);
                PlayerStats.Me.AchieveMilestone(PlayerStats.Milestones.FirstDishOfTheDay);
            }

            EventsManager.Me.CreateIntercomCustomEvent("EVENT_RECIPE_OF_THE_DAY", Intercom.Speaker.Manager,
                Intercom.Attitude.Neutral, new[] { $"recipe_{dishDelDia.ID}" }, shouldBeEnqueued: true);
            
            // The spawn count comes from the last config entry whose recipesMin is below the
            // number of known recipes, and defaults to 1.
            DishesOfDayInfo dishesOfDaySpawnInfo = Constants.Me.dishesOfDay.LastOrDefault(d => d.recipesMin < this.knownRecipes.Count);
            int dishesOfDaySpawns = 1;
            if (dishesOfDaySpawnInfo != null)
            {
                dishesOfDaySpawns = dishesOfDaySpawnInfo.dishesOfDaySpawns;
            }
            for (int i = 0; i < dishesOfDaySpawns; i++)
            {
                availableRecipes.Add(new RecipeAvailability(this.dishDelDia,
                    Constants.Me.DishesOfDayAvailabilityPoints));
            } 
            
            return;
        }
        dishDelDia = null;
    }

    /// <summary>
    /// Prunes the previous dish's extra pool entries down to one that has the highest weight.
    /// Weight above the configured dish-of-the-day points is removed from each dropped entry and
    /// spread evenly over the remaining pool. For example, with 20 configured and entries of 35, 35
    /// and 25, the second 35 gives 15 and the 25 gives 5, so 20 in total is shared out.
    /// </summary>
    private void RemoveDishesOfDAyWithoutHighestAvailability()
    {
        if (availableRecipes.Count > 0 && dishDelDia != null)
        {
            float sumOfRemovedPoints = 0f;
            List<RecipeAvailability> allInstancesOfDishesOfTheDay = this.availableRecipes.Where(p => p.RecipeId == dishDelDia.ID).ToList();
            float maxAvailability = allInstancesOfDishesOfTheDay.Max(d => d.recipeAvailabilityPoints);
            List<RecipeAvailability> withMaxAvailability = allInstancesOfDishesOfTheDay.Where(d => d.recipeAvailabilityPoints == maxAvailability).ToList();
            if (withMaxAvailability.Count > 1)
            {
                for (int i = 1; i < withMaxAvailability.Count; i++)
                {
                    if(withMaxAvailability[i].recipeAvailabilityPoints > Constants.Me.DishesOfDayAvailabilityPoints)
                        sumOfRemovedPoints += withMaxAvailability[i].recipeAvailabilityPoints - Constants.Me.DishesOfDayAvailabilityPoints;
                    allInstancesOfDishesOfTheDay.Remove(withMaxAvailability[i]);
                    this.availableRecipes.Remove(withMaxAvailability[i]);
                }
            }
            
            foreach (RecipeAvailability instance in allInstancesOfDishesOfTheDay)
            {
                if (instance.recipeAvailabilityPoints > Constants.Me.DishesOfDayAvailabilityPoints && instance.recipeAvailabilityPoints < maxAvailability)
                {
                    sumOfRemovedPoints += instance.recipeAvailabilityPoints - Constants.Me.DishesOfDayAvailabilityPoints;
                }
            }
            availableRecipes.RemoveAll(d => d.RecipeId == dishDelDia.ID && d.recipeAvailabilityPoints < maxAvailability);
            if (sumOfRemovedPoints > 0)
            {
                foreach (RecipeAvailability recipeAvailability in this.availableRecipes)
                {
                       recipeAvailability.recipeAvailabilityPoints += sumOfRemovedPoints / this.availableRecipes.Count;
                }
            }
        }
    }

    /// <summary>
    /// Resets per-day timing and closing state. A new dish is drawn only when requested, when
    /// recipes are known, and when events are active or the first star is earned. If a draw was
    /// requested but not allowed, the current dish is kept. Without a request, the dish's extra
    /// entries are pruned and the dish is cleared.
    /// </summary>
    public void NextDay(bool drawDishOfTheDay)
    {
        this.additionalRecipeCorutine = null;
        serveTime = 0;
        timeSkipped = 0f;
        kitchenIsClosing = false;
        if (drawDishOfTheDay && knownRecipes.Count > 0)
        {
            if (Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel).eventsActive || PlayerStats.Me.CheckMilestone(PlayerStats.Milestones.FirstStarEarned))
            {
                float serveStageTime = Game.CurrentClassicGameService.StandardTime != null ? Game.CurrentClassicGameService.StandardTime.GetServePeriodTimeInSeconds() : 0;
                GetDishOfTheDay(serveStageTime); 
            }
        }
        else
        {
            RemoveDishesOfDAyWithoutHighestAvailability();
            dishDelDia = null;
        }
    }

    private Coroutine additionalRecipeCorutine;

    /// <summary>
    /// Builds an extra rush timeline from known recipes, with no dish-of-the-day slots, and appends
    /// it to today's queue. Its times count from the start of the serve period, so entries whose
    /// time has already passed start on the next tick.
    /// </summary>
    public void RushTimeEvent()
    {
        FameInfo fi = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);

        forThisDayRecipesAdditional =
            this.CreateAdditionalTimeline(this.knownRecipes, 0, fi);

        foreach (var recipeStart in this.forThisDayRecipesAdditional)
        {
            this.forThisDayRecipes.Add(recipeStart);
        }
    }
    
    /// <summary>
    /// For example, a 600-second period with a multiplier of 0.33 gives 600 × 0.67 / 10 = 40.2
    /// seconds.
    /// </summary>
    private float StartTimelineDelay(float timeLeft)
    {
        return (timeLeft * (1 - rushHoursMultipler)) / 10;
    }

    /// <summary>
    /// For example, a delay of 40 over 4 dishes gives 40 × 9 / 4 = 90.
    /// </summary>
    private float DelayBetweenDishes(float timeDelay, int numerOfDishes)
    {
        int average = 9;
        return (timeDelay * average) / numerOfDishes;
    }
    
    /// <summary>
    /// The budget is the serve period times rushHoursMultipler; for example, 600 seconds at 0.33
    /// gives 198. Recipes are added until no known recipe fits the remaining budget. Only estimates
    /// are subtracted, not the delays between them. Dish-of-the-day slots are filled first.
    /// </summary>
    private List<RecipeStart> CreateAdditionalTimeline(List<Recipe> available, int numberOfDishesDelDia, FameInfo fi)
    {
        float timeLeft = Game.CurrentClassicGameService.StandardTime != null ? Game.CurrentClassicGameService.StandardTime.GetServePeriodTimeInSeconds() : 0;
        float initTimeDelay = StartTimelineDelay(timeLeft);
        timeLeft *= rushHoursMultipler;
        List<RecipeStart> toAdd = new List<RecipeStart>();
        while (timeLeft > 0)
        {
            List<Recipe> recipesToChoose = available.Where(p => p.EstimatedTime <= timeLeft).ToList();
            Recipe chosenRecipe;
            if (numberOfDishesDelDia > 0)
            {
                chosenRecipe = dishDelDia;
                numberOfDishesDelDia--;
            }
            else if (recipesToChoose.Count > 0)
            {
                chosenRecipe = recipesToChoose.RandomElement();
            }
            else
            {
                timeLeft = 0;
                break;
            }

            // Every start is created at time 0 and gets its time after the shuffle: the first one
            // after the start delay, each next one a random delay after the one before it.
            var newRStart = new RecipeStart(chosenRecipe, 0);
            timeLeft -= chosenRecipe.EstimatedTime;
            toAdd.Add(newRStart);
        }

        if (toAdd.Count > 0)
        {
            // Shuffled so that dish-of-the-day entries are not always first.
            toAdd.Shuffle();
            toAdd[0].time = Random.Range(fi.firstRecipeMin, fi.firstRecipeMax) + initTimeDelay;
            
            for (int i = 1; i < toAdd.Count; i++)
            {
                var previous = toAdd[i - 1];
                var delay = Random.Range(fi.firstRecipeMin, fi.firstRecipeMax);
                toAdd[i].time = previous.time + delay;
            }
        }
        return toAdd;
    }

    private Recipe GetRandomRecipe()
    {
        // Works on a copy of the known list.
        return knownRecipes.ToList().RandomElement();
    }

    /// <summary>
    /// Shifts queued starts from index onward by delta, using 0 for all of them, and adds delta to
    /// timeSkipped.
    /// </summary>
    public void MoveDailyRecipes(float delta, int index)
    {
        timeSkipped += delta;
        for (int i = index; i < forThisDayRecipes.Count; i++)
        {
            forThisDayRecipes[i].time += delta;
        }
    }

    /// <summary>
    /// Returns null for an unknown ID.
    /// </summary>
    public Recipe GetRecipeTemplate(int id)
    {
        return this.Recipes.FirstOrDefault(r => r.ID == id);
    }

    /// <summary>
    /// Only active recipe instances go into this pack.
    /// </summary>
    public ISavePack SaveYourself()
    {
        return new RecipeManagerSave(currentRecipes);
    }

    public class RecipeManagerSave : ISavePack
    {
        [JsonProperty]
        [SerializeField]
        private List<ISavePack> savedRecipes = new List<ISavePack>();

        /// <summary>
        /// Parameterless constructor for JSON deserialization.
        /// </summary>
        public RecipeManagerSave()
        {

        }

        public RecipeManagerSave(List<Recipe> toSave)
        {
            savedRecipes = new List<ISavePack>();
            foreach (Recipe recipe in toSave)
            {
                savedRecipes.Add(recipe.SaveYourself());
            }
        }
        /// <summary>
        /// Forwards AfterLoad to each recipe pack, then pins templates again on the TV after a
        /// short delay.
        /// </summary>
        public virtual void AfterLoad()
        {
            savedRecipes.ForEach(x => x.AfterLoad());
            Game.Coroutines.StartCoroutine(this.RestorePinnedRecipes());
        }

        private IEnumerator RestorePinnedRecipes()
        {
            yield return new WaitForSeconds(0.2f);
            
            foreach (var pinnedRecipeTemplate in PlayerStats.Me.pinnedRecipes)
            {
                TVUI.CreateRecipeTemplate(TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(pinnedRecipeTemplate));
            }
        }

        public virtual void BeforeSave()
        {
        }

        /// <summary>
        /// This pack carries no binary data.
        /// </summary>
        public virtual bool BinaryData(out int id, out byte[] data)
        {
            id = int.MinValue;
            data = null;
            return false;
        }

        public virtual void DeserializeBinary(Dictionary<int, byte[]> data)
        {

        }
    }

    /// <summary>
    /// A scheduled order: the template or, once started, the live instance, plus an absolute
    /// serveTime start and modifiers. Only id, time, modifiers and saveID are serialized, so a
    /// loaded start is rebuilt from its id and counts as not started.
    /// </summary>
    [Serializable]
    public class RecipeStart
    {
        [JsonIgnore] 
        public Recipe recipe;
        public int id;
        
        public float time;

        public RecipeModifiers modifiers;
        
        public string saveID;
        
        [JsonIgnore] public bool started;

        /// <summary>
        /// saveID joins the ID and time as text; for example, ID 12 at time 35.5 gives "1235.5".
        /// </summary>
        public RecipeStart(Recipe recipe, float time)
        {
            this.recipe = recipe;
            this.time = time;
            this.modifiers = new RecipeModifiers();
            this.id = recipe.ID;
            this.saveID = id.ToString() + time;
            Debug.Log(saveID);
        }
        
        /// <summary>
        /// JSON rebuild path. An id of 0 skips the lookup, leaving recipe and saveID null. An
        /// unknown id makes First throw; the exception is caught and logged, and recipe and saveID
        /// stay null.
        /// </summary>
        [JsonConstructor]
        public RecipeStart(int id, float time)
        {
            this.id = id;
            this.time = time;
            this.modifiers = new RecipeModifiers();

            try
            {
                if (id != 0)
                {
                    this.recipe = Game.Configurations.Common.Recipes.AllRecipes.First((r) => r.ID == id);
                    this.saveID = id.ToString() + time;
                }
            }
            catch
            {
                Debug.LogError("Missing recipe with id: " + id);
            }
        }
    }
}
