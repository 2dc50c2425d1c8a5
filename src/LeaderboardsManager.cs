/*
 * Runs a timed single-recipe leaderboard session in the Leaderboards or Superhot states. Init
 * stores the recipe and places the player. StartGame requests that recipe's global all-time
 * leaderboard and starts a timer coroutine. ShowScore turns quality and elapsed time into a score,
 * submits it and opens the summary. GameTime is static and grows each frame until StopTimer, and
 * AddTime can add to it. DeInit, also run on destroy, unsubscribes, unloads the requested board
 * and clears Me; Init must come before StartGame, which needs CurrentRecipe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using LanleTix;
using static CS.GUI.LeaderboardsUI;

public class LeaderboardsManager : MonoBehaviour
{
    [Header("Bindigns")]
    [SerializeField]
    public Transform spawnPoint;

    public event Action Started;

    [Header("Settings")]
    [SerializeField]
    public int initialWaitTime = 3;
    /// <summary>
    /// Board ids are this prefix plus the recipe ID, for example "RecipeLeaderboard_12", which
    /// ParseRecipeLeaderboardKey reads back.
    /// </summary>
    public static string recipeLeaderboardPrefix = "RecipeLeaderboard_";
    public static string christmasLeaderboardName = "ChristmasLeaderboard";
    
    private List<LeaderboardsItem> productsSpawners = new List<LeaderboardsItem>();
    /// <summary>
    /// -1 means no entry for the player was found; it is passed to the summary unchanged.
    /// </summary>
    private int personalRecord = -1;
    /// <summary>
    /// Nothing shown sets this back to true, so after StopTimer the loop ends and AddTime is
    /// ignored unless forced.
    /// </summary>
    private bool isTimerWorking = true;
    public UnityEvent OnAddTime;

    public static int ParseRecipeLeaderboardKey(string key)
    {
        // "RecipeLeaderboard_12" splits into two parts and gives 12; a key with no underscore or a
        // non-numeric second part gives -1, and "A_5_7" gives 5, since only the second part is
        // read.
        var split = key.Split('_');
        if (split.Length > 1 && int.TryParse(split[1], out int recipeId))
        {
            return recipeId;
        }

        return -1;
    }
    
    public static LeaderboardsManager Me { get; private set; }
    public static float GameTime { get; set; }
    public Recipe CurrentRecipe { get; private set; }

    private void Awake()
    {
        if (!(GameManager.Me.GameState == GameState.Leaderboards || GameManager.Me.GameState == GameState.SuperhotMode))
        {
            Destroy(gameObject);
            return;
        }
        
        Me = this;
    }

    private void OnDestroy()
    {
        DeInit();
    }

    /// <summary>
    /// ignoreIsRunning lets time be added after StopTimer; OnAddTime fires only when time was
    /// actually added.
    /// </summary>
    public void AddTime(float timeToAdd, bool ignoreIsRunning = false)
    {
        if (isTimerWorking || ignoreIsRunning)
        {
            GameTime += timeToAdd;
            OnAddTime?.Invoke();
        }
    }

    public void Init(Recipe recipe)
    {
        CurrentRecipe = recipe;
        // GameTime is static, so it is reset here to keep an earlier session's time out of this
        // score.
        GameTime = 0;
        TemporalSingleton<RecipesManager>.Me.UnlockRecipe(CurrentRecipe, false, false, false);
        Player.Me.transform.position = spawnPoint.position;
        Player.Me.transform.rotation = spawnPoint.rotation;
    }

    public void DeInit()
    {
        if (BC.GamingPlatforms.GamingPlatformManager.Leaderboards != null)
        {
            // The handler is removed here because it stays attached when the player's entry never
            // arrived.
            BC.GamingPlatforms.GamingPlatformManager.Leaderboards.LeaderboardRequested -= LeaderboardCallback;
            if (CurrentRecipe != null)
            {
                BC.GamingPlatforms.GamingPlatformManager.Leaderboards.UnloadRequestedLeaderboards(new[] { recipeLeaderboardPrefix + CurrentRecipe.ID });
            }
        }
        else
        {
            Debug.LogError("[LeaderboardsManager] No inited leaderboards gaming platform componenet!");
        }

        Me = null;
    }

    public int CalculateRecipeScore(float recipeQualityScore)
    {
        // Quality 1, GameTime 300, FastTime 300 and no perks give 10000000/600 = 16666.67, rounded
        // to 16667; three unlocked perks scale that by 0.7 to 11666.9, which the int cast
        // truncates to 11666. Ten or more perks drive it to 0, and results are clamped to
        // 0..100000.
        return (int)Mathf.Clamp(
            Mathf.Round(10000000 * recipeQualityScore * recipeQualityScore / (GameTime + 300) * (CurrentRecipe.FastTime / 300)) * (1 - TemporalSingleton<SkillSystem>.Me.GetAllUnlockedPerks().Count * 0.1f)
            , 0f, 100000f);
    }

    public void RestartGame(System.Action onComplete = null)
    {
        DeInit();
        CS.GUI.LeaderboardsUI.Me.DeInit();
        // Both branches go back through the main menu and restart with the same kitchen and
        // recipe.
        if (GameManager.Me.GameState.HasFlag(GameState.Leaderboards))
        {
            GameManager.Me.OpenMainMenu(() => {
                GameManager.Me.StartLeaderboards(GameManager.Me.KitchenID, CurrentRecipe, onComplete);
            });
        }
        else if (GameManager.Me.GameState.HasFlag(GameState.SuperhotMode))
        {
            GameManager.Me.OpenMainMenu(() => {
                GameManager.Me.StartSuperhotMode(GameManager.Me.KitchenID, CurrentRecipe, true);
            });
        }
    }

    public void ShowScore(Recipes.RecipeScoreData rh, Recipe r)
    {
        int score = CalculateRecipeScore(rh.QualityScore);

        // personalRecord was fetched at session start, so the summary shows the record from before
        // this submission.
        BC.GamingPlatforms.GamingPlatformManager.Leaderboards.SubmitScore(
            new BC.GamingPlatforms.GPSimpleLeaderboardSubmit(recipeLeaderboardPrefix + rh.ID, score, BC.GamingPlatforms.GPLeaderboardScoreSaving.Highest));

        CS.GUI.LeaderboardsUI.Me.OpenSummary(rh, r, score, personalRecord);
    }

    public void StartGame(Coroutine waitFor = null)
    {
        // The perks unlocked at start are recorded before the session begins.
        Game.Leaderboards.SessionData.CacheSessionUsedPerks();
        
        if (CurrentRecipe!=null)
        {
            // Subscribing before the request means a response raised during RequestLeaderboard is
            // not missed.
            BC.GamingPlatforms.GamingPlatformManager.Leaderboards.LeaderboardRequested += LeaderboardCallback;
            
            BC.GamingPlatforms.GamingPlatformManager.Leaderboards.RequestLeaderboard(new BC.GamingPlatforms.GPLeaderboardRequest
            {
                LeaderboardId = recipeLeaderboardPrefix + CurrentRecipe.ID,
                LeaderboardRequestCollectionType = BC.GamingPlatforms.GPLeaderboardCollectionType.Global,
                LeaderboardRequestTimeSpan = BC.GamingPlatforms.GPLeaderboardTimeSpan.AllTime
            });
            StartCoroutine(TimerUpdate(waitFor));
        }
        else Debug.LogErrorFormat("[LeaderboardsManager] Game started without Recipe set! Ignoring!");
    }

    private void LeaderboardCallback(BC.GamingPlatforms.GPLeaderboard data)
    {
        // Guards against the callback running after this object was destroyed or Me was cleared.
        if (this && gameObject && Me)
        {
            // Responses for other boards are ignored.
            if (ParseRecipeLeaderboardKey(data.Id) == CurrentRecipe.ID)
            {
                var userId = BC.GamingPlatforms.GamingPlatformManager.UserInformation.GetUserId();
                var first = System.Linq.Enumerable.FirstOrDefault(data.Scores, s => s != null && s.PlayerId == userId);
                // The record is taken from the player's own returned entry, at any rank.
                // Otherwise the handler stays subscribed and the record keeps -1.
                if (first != null)
                {
                    Me.personalRecord = (int)first.Score;
                    BC.GamingPlatforms.GamingPlatformManager.Leaderboards.LeaderboardRequested -= LeaderboardCallback;
                }
            }
        }
    }

    private IEnumerator TimerUpdate(Coroutine waitFor = null)
    {
        // Movement and picking stay locked until waitFor finishes.
        Camera.main.transform.rotation = Quaternion.identity;
        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;       
        ActionsManager.Me.PickIsLocked = true;
        
        if (waitFor != null)
            yield return waitFor;
        
        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;  
        ActionsManager.Me.PickIsLocked = false;
        
        CurrentRecipe.IsCancelable = false;
        // The recipe returned by StartRecipe replaces the stored one, so TVs and later ID checks
        // use it.
        CurrentRecipe = RecipesManager.Me.StartRecipe(CurrentRecipe, -1f, false);

        foreach (var tv in CS.GUI.TV.TVUI.GetTVs())
        {
            tv.ShowRecipeInfo(CurrentRecipe);
        }

        Started?.Invoke();
        
        while (isTimerWorking)
        {
            // Time.deltaTime follows the time scale, so slowing time slows GameTime.
            GameTime += Time.deltaTime;
            yield return null;
        }
    }

    public void StopTimer()
    {
        isTimerWorking = false;
    }
    
    public void RegisterProductSpawner(LeaderboardsItem p)
    {
        productsSpawners.Add(p);
    }
}
