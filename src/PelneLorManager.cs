/*
 * Runs the timed PelneLor game mode. Awake keeps a single instance, and only while the game is in
 * the PelneLor state. Init must be called to load and shuffle recipes, start the timer, subscribe
 * to order cancels and recipe results, and load saved progress. The timer starts the order loop
 * and counts GameTime down while no checkout is running. At zero it raises OnTimeEnd. Cancelled
 * orders are requeued at the end of the shuffled list before the next order starts. PelneLor
 * recipe results are merged into DishFinished, checked for an achievement and stored in
 * PlayerPrefs as JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.GUI.TV;
using DarkTonic.MasterAudio;
using Newtonsoft.Json;
using UnityEngine;
using LanleTix;
using System.Collections.ObjectModel;
using Recipes;

/// <summary>
/// Keeps one entry per recipe ID, holding the best star count seen for that recipe.
/// </summary>
[System.Serializable]
public class DishFinished
{
    public List<RecipeScoreData> dishFinished = new List<RecipeScoreData>();
    [JsonIgnore]
    public ReadOnlyCollection<RecipeScoreData> RecipeFished => dishFinished.AsReadOnly();

    public void AddDish(RecipeScoreData recipeHistory)
    {
        var existingRecipe = dishFinished.FirstOrDefault(f => f.ID == recipeHistory.ID);

        if (existingRecipe == null)
            dishFinished.Add(recipeHistory);
        else
        {
            // For a duplicate ID, the higher star count wins. Existing 1 and new 3 gives 3;
            // existing 2 and new 0 stays 2.
            existingRecipe.stars = existingRecipe.stars < recipeHistory.stars ?
                recipeHistory.stars : existingRecipe.stars;
        }
    }
}

public class PelneLorManager : MonoBehaviour {


    [SerializeField] 
    private float initialWaitTime = 1f;
    [SerializeField]
    private float timeLeftTresholdToStartCountdown = 5f;

    private const string dishPlayerPrefs = "DISH_PELNELOR_COMPLETED";

    private Coroutine orderRoutine;
    private Coroutine timeUpdateCoroutine;
    private DateTime mealTimestamp = DateTime.Now;
    private Recipe currentRecipe;
    private List<Recipe> recipes = new List<Recipe>();
    private List<Recipe> pelnelorDish = new List<Recipe>();
    private DishFinished dishFinished = new DishFinished();
    private bool countdownStarted = false;

    private List<StudioCamera> cameras = new List<StudioCamera>();

    private bool inited;

    public static event System.Action OnTimeEnd;

    public static PelneLorManager Me { get; private set; }

    /// <summary>
    /// Seconds since the last RestartMealTimer call, or 0 when no instance exists.
    /// </summary>
    public static float MealTime
    {
        get
        {
            if (Me != null)
                return (float)(System.DateTime.Now - Me.mealTimestamp).TotalSeconds;
            return 0;
        }
    }

    /// <summary>
    /// Decremented each frame by TimerUpdate and set to 0 once it drops below zero.
    /// </summary>
    public static float GameTime { get; set; }

    public static float StartingTime { get; set; }

    public static float SkipCounter { get; private set; }

    public DishFinished DishFinished => dishFinished;

    public ReadOnlyCollection<Recipe> PelnelorDish => pelnelorDish.AsReadOnly();

    private void Awake()
    {
        // Outside the PelneLor state this object is destroyed.
        if ( LanleTix.Singleton<GameManager>.Me.GameState != GameState.PelneLor )
            Destroy(gameObject);
        // A second instance destroys itself and leaves the first as Me.
        if ( Me != null )
        {
            Destroy(gameObject);
            return;
        }
        Me = this;
    }
    
    public void Init()
    {
        pelnelorDish = Game.Configurations.Common.Recipes.GetRecipesByContentID("pelnelor");
        // The list is copied, so the shuffle does not reorder the manager's list. The recipe
        // objects themselves are shared, so IsCancelable is set on them.
        recipes = new List<Recipe>(TemporalSingleton<RecipesManager>.Me.Recipes);
        recipes.Shuffle();

        foreach (var recipe in recipes)
        {
            recipe.IsCancelable = true;
        }

        // The skip count is static and would otherwise carry over from an earlier round.
        SkipCounter = 0;

        timeUpdateCoroutine = StartCoroutine( TimerUpdate());

        TVUI.onOrderRemove += OrderCancel;

        TemporalSingleton<RecipesManager>.Me.OnRecipeEnd += AddFinishDishToList;

        var playerPrefStats = PlayerPrefs.GetString(dishPlayerPrefs);
        var dishFinishedLoaded = JsonUtility.FromJson<DishFinished>(playerPrefStats);

        // If loading gives null, the fresh empty DishFinished is kept.
        if (dishFinishedLoaded != null)
            dishFinished = dishFinishedLoaded;

        // Falls back to an empty list when any part of the lookup chain is null.
        cameras = Game.KitchenServices?.ObjectContainer?.GetObjects<StudioCamera>() 
                       ?? new List<StudioCamera>();
        
        inited = true;
    }

    private void OnDestroy()
    {
		if( orderRoutine != null )
			StopCoroutine( orderRoutine );

		if( Me == this )
			Me = null;

        // The event subscriptions are made in Init, so they are removed only if Init ran.
        if (!inited)
            return;
        
        TVUI.onOrderRemove -= OrderCancel;

        if (TemporalSingleton<RecipesManager>.Me != null)
            TemporalSingleton<RecipesManager>.Me.OnRecipeEnd -= AddFinishDishToList;
    }

    public void CameraDestroy()
    {
        // Fires when no camera is left with its light part attached. An empty camera list counts
        // as 0, so it also fires then.
        if (cameras.Count(c => c.LightPart.isSaperate == false) == 0)
            Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.DestroyCamera);
    }

    IEnumerator TimerUpdate()
    {
        // Order of steps: wait, refresh stars, restart the meal timer, replace any running order
        // loop, and only then begin counting down a frame later.
        yield return new WaitForSeconds(initialWaitTime);

        TemporalSingleton<StarsController>.Me.RefreshCounter();
        RestartMealTimer();
        if (orderRoutine != null)
            StopCoroutine(orderRoutine);
        orderRoutine = StartCoroutine(OrderLoop());

        yield return null;
        while (true)
        {
            // The clock pauses during checkout.
            if (!CheckoutStand.Me.DuringCheckout)
                GameTime -= Time.deltaTime;
            // Ends the coroutine, so OnTimeEnd is raised at most once per timer run.
            if (GameTime < 0)
            {
                if ( OnTimeEnd != null )
                    OnTimeEnd();

                GameTime = 0;
                yield break;
            }
            
            PlayCountdownSound();

            yield return null;
        }
    }

    void PlayCountdownSound()
    {
        if ( countdownStarted )
            return;

        // With a threshold of 5, the sound starts on the first frame GameTime is below 5 and plays
        // at most once per instance.
        if ( GameTime < timeLeftTresholdToStartCountdown )
        {
            MasterAudio.PlaySound("SFX_PelnelorCountdown");
            countdownStarted = true;
        }
    }

    public void RestartMealTimer()
    {
        mealTimestamp = DateTime.Now;     
    }

    /// <summary>
    /// Waits one frame, then takes the first running recipe if there is one. Otherwise it starts
    /// the first queued recipe.
    /// </summary>
    IEnumerator OrderLoop()
    {
        yield return null;

        if ( TemporalSingleton<RecipesManager>.Me.currentRecipes.Count == 0 )
        {
            currentRecipe = TemporalSingleton<RecipesManager>.Me.StartRecipe( recipes.First(), -1, true );
        }
        else
        {
            currentRecipe = TemporalSingleton<RecipesManager>.Me.currentRecipes.First();
        }
    }

    void OrderCancel(Recipe recipe)
    {
        OrderEnd(recipe);
    }

    /// <summary>
    /// Counts a skip, clears the TV orders and ends the first queued recipe.
    /// </summary>
    void OrderCancelEmptyPlate()
    {
        SkipCounter += 1;
        TVUI.ClearOrders();
        OrderEnd(null);
    }

    void OrderEnd( Recipe recipe)
    {
        if ( recipe == null )
            currentRecipe = recipes.First();
        else
            currentRecipe = recipe;

        // Removing by ID, shuffling the rest and then appending puts the ended recipe last. For
        // [A,B,C] with B ended, the result is a shuffle of A and C followed by B.
        recipes.RemoveAll( d => d.ID == currentRecipe.ID );
        recipes.Shuffle();
        recipes.Add( currentRecipe );

		orderRoutine = StartCoroutine( OrderLoop() );
	}
    
    private void AddFinishDishToList(RecipeScoreData recipeHistory)
    {
        // Results from recipes outside the PelneLor content are ignored.
        if ( Game.Configurations.Common.Recipes.GetContentId(recipeHistory.ID) == "pelnelor" )
        {
            dishFinished.AddDish(recipeHistory);
            // The achievement fires once every pelnelor dish has at least 2 stars. Progress is
            // saved after every pelnelor result.
            if (pelnelorDish.Count ==
                dishFinished.RecipeFished.Count(c => c.stars >= 2))
            {
                Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.FinishAllDish);
            }

            // Saved with JsonUtility, the same format Init reads.
            string dishFinishedSerialized = JsonUtility.ToJson(dishFinished);
            PlayerPrefs.SetString(dishPlayerPrefs, dishFinishedSerialized);
        }
    }
}
