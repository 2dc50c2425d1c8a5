/*
 * Scores the Christmas dinner once every guest has a dish and keeps the player's running
 * leaderboard total. Initialize hooks the guests manager's all-dishes event and requests the
 * player's daily leaderboard entry, whose score seeds the total. When all dishes are in, each dish
 * is scored, the sum is added to the total and submitted, and every guest starts eating; the
 * summary opens once the last guest finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;
using LanleTix;

public class ChristmasDinnerCheckoutManager : MonoBehaviour, IChristmasDinnerModule
{
    private const float FULFILLED_PREFERENCE_MODIFIER = 1f;
    private const float FAILED_PREFERENCE_MODIFIER = 0.5f;
    private const float FINAL_DISH_SCORE_MODIFIER = 200f;

    /// <summary>
    /// Indexed by Recipe.UnlockFame, so only fame values 0 to 5 are in range; higher fame gives a
    /// bigger multiplier.
    /// </summary>
    private readonly float[] unlockLevelModifiers = new float[] { 1.0f, 1.2f, 1.4f, 1.5f, 1.6f, 1.8f };

    private ChristmasDinnerGuestsManager christmasDinnerGuestsManager;
    private ChristmasDinnerUI christmasDinnerUI;

    /// <summary>
    /// Starts at the stored leaderboard score and grows by each dinner's total before it is
    /// submitted.
    /// </summary>
    private int totalLeaderboardScore;
    private int finalOverallScore;
    private List<ChristmasDinnerDishScoreData> dishesScores;

    public void Initialize()
    {
        christmasDinnerGuestsManager = TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules.Get<ChristmasDinnerGuestsManager>();
        christmasDinnerUI = TemporalSingleton<ChristmasDinnerManager>.Me?.ChristmasDinnerModules.Get<ChristmasDinnerUI>();

        christmasDinnerGuestsManager.OnPutAllChrsitmasDinnerDishes += OnCompleteAllChrsitmasDinnerMeals;
        // Hooked before the request is sent, so the reply is caught even if it is raised during
        // the call.
        GamingPlatformManager.Leaderboards.LeaderboardRequested += GetTotalLeaderboardScore;

        GamingPlatformManager.Leaderboards.RequestLeaderboard(new GPLeaderboardRequest()
        {
            LeaderboardId = LeaderboardsManager.christmasLeaderboardName,
            LeaderboardRequestCollectionType = GPLeaderboardCollectionType.GlobalAndDirectFriends,
            LeaderboardRequestTimeSpan = GPLeaderboardTimeSpan.Day
        });
    }

    public void SetDefaultData()
    {
    }

    private void GetTotalLeaderboardScore(GPLeaderboard leaderboard)
    {
        // The reply also holds global and friends' entries, so the player's own entry is taken;
        // without one the total stays 0.
        var score = leaderboard.Scores.FirstOrDefault(s => s.PlayerRelationToUser == GPUserRelation.Self);
        if (score != null)
        {
            totalLeaderboardScore = (int)score.Score;
        }

        // Unhooked after the first reply, so later leaderboard replies do not overwrite the total.
        GamingPlatformManager.Leaderboards.LeaderboardRequested -= GetTotalLeaderboardScore;
    }

    private void Awake()
    {
        TemporalSingleton<ChristmasDinnerManager>.Me?.RegisterChristmasDinnerModule<ChristmasDinnerCheckoutManager>(this);
    }
    
    private void OnCompleteAllChrsitmasDinnerMeals(List<ChristmasDinnerDishData> dishesData)
    {
        CalculateDishesScores(dishesData);
        ConsumeMeal();
    }

    private void CalculateDishesScores(List<ChristmasDinnerDishData> dishesData)
    {
        // Ending an order clears its guest's recipe, which replaces that guest's entry in the
        // guests' meal list: the dishes are scored from a copy.
        dishesData = new List<ChristmasDinnerDishData>(dishesData);
        dishesScores = new List<ChristmasDinnerDishScoreData>();

        for (int i = 0; i < dishesData.Count; i++)
        {
            // A dish without a recipe keeps these defaults (score 0, preference not met, no score
            // data) and is still listed.
            var dishScore = 0;
            var dishTasteScore = 0f;
            var preferenceFulfilled = false;
            Recipes.RecipeScoreData recipeScoreData = null;

            if (dishesData[i].Recipe != null)
            {
                preferenceFulfilled = IsGuestPreferenceFulfilled(dishesData[i]);
                var guestPreferenceModifier = preferenceFulfilled ? FULFILLED_PREFERENCE_MODIFIER : FAILED_PREFERENCE_MODIFIER;
                var unlockLevelModifier = unlockLevelModifiers[dishesData[i].Recipe.UnlockFame];

                recipeScoreData = RecipesManager.Me.EndRecipe(dishesData[i].Recipe, false, dishesData[i].Movable as Container);
                dishTasteScore = recipeScoreData.QualityScore;
                // Example: quality 0.8, preference met (1) and UnlockFame 2 (1.4) give 0.8 times 1
                // times 1.4 times 200 = 224; with the preference missed it is 112. The cast
                // truncates any fraction.
                dishScore = (int)(dishTasteScore * guestPreferenceModifier * unlockLevelModifier * FINAL_DISH_SCORE_MODIFIER);
            }

            dishesScores.Add(new ChristmasDinnerDishScoreData(dishesData[i], recipeScoreData, dishScore, dishTasteScore, preferenceFulfilled));
        }

        finalOverallScore = dishesScores.Sum(s => s.DishScore);

        UpdateTotalLeaderboardScore();
    }

    private void UpdateTotalLeaderboardScore()
    {
        // If no leaderboard reply arrived, the total starts from 0, so only this dinner's score is
        // submitted.
        totalLeaderboardScore += finalOverallScore;
        GamingPlatformManager.Leaderboards.SubmitScore(new GPSimpleLeaderboardSubmit(LeaderboardsManager.christmasLeaderboardName, totalLeaderboardScore));
    }

    /// <summary>
    /// Met only if the recipe calls for the guest's preferred product and the container actually
    /// holds it. An unknown guest or a dish that is not a container counts as not met, which gives
    /// the 0.5 modifier.
    /// </summary>
    private bool IsGuestPreferenceFulfilled(ChristmasDinnerDishData dishData)
    {
        var christmasDinnerGuest = christmasDinnerGuestsManager.GetChristmasDinnerGuestByUniqueID(dishData.ID);
        if (christmasDinnerGuest == null)
        {
            Debug.LogError($"Couldn't find guest with ID: {dishData.ID}");
            return false;
        }

        var container = dishData.Movable as Container;
        if (container == null)
        {
            Debug.LogError($"Movable is not a Container");
            return false;
        }

        var prefferedProductInRecipe = IsProductInRecipe(dishData.Recipe, christmasDinnerGuest.PreferredProductID);
        var preferredProductInContainer = container.IsProductInContaier(christmasDinnerGuest.PreferredProductID);

        return prefferedProductInRecipe && preferredProductInContainer;
    }

    private bool IsProductInRecipe(Recipe recipe, int id)
    {
        return recipe.GetRecipeNeededProducts(false).Contains(id);
    }


    private void ConsumeMeal()
    {
        christmasDinnerGuestsManager.ChristmasDinnerGuests.ForEach(guest =>
        {
            guest.ConsumeMeal(CheckIfSummaryShouldBeShown);
        });
    }

    private void CheckIfSummaryShouldBeShown()
    {
        // Each guest's finish callback checks again; the summary opens on the call that finds
        // every guest done.
        if (christmasDinnerGuestsManager.ChristmasDinnerGuests.All(g => g.FinishedConsuming))
        {
            christmasDinnerUI.ShowSummary(finalOverallScore, totalLeaderboardScore, dishesScores);
        }
    }
}
