/*
 * Turns the result of one recipe order into an analytics event. It carries the recipe ID, stars,
 * fame and experience deltas, time, the taste, realization and final scores, and the game version.
 * Call Initialize(object) with an EventData before Send. The parameterless overload throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Recipes;
using WI;

public class OrderInfoEvent : AnalyticsEvent, IAnalyticsEvent
{
    internal class EventData
    {
        public RecipeHistory RecipeHistory { internal get; set; }
        public PlayerStats PlayerStats { internal get; set; }
    }

    private AnalyticsEventData eventData;

    public void Initialize()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Throws ArgumentNullException for null and InvalidCastException when value is not this
    /// class's EventData. The previous payload is replaced only when both checks pass.
    /// </summary>
    public void Initialize(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException("value");
        }

        EventData data = value as EventData
            ?? throw new InvalidCastException("Incorrect cast type");

        // RecipeHistory must not be null, because it is dereferenced for every entry. Every field
        // is read when Initialize runs, not when Send runs, so Send reports what the history held
        // at initialization.
        eventData = new AnalyticsEventData()
        {
            AnalyticsKey = "OrderInfoEvent",
            DeltaDNAKey = "orderInfoEvent",

            Data = new Dictionary<string[], object[]>()
            {
                { new string[] { "recipe_id", "recipeId" }, new object[] { data.RecipeHistory.ID } },
                { new string[] { "recipe_stars", "recipeStars" }, new object[] { data.RecipeHistory.stars } },
                { new string[] { "recipe_fame", "recipeFame" }, new object[] { data.RecipeHistory.fameDelta } },
                { new string[] { "recipe_experience", "recipeExperience" }, new object[] { data.RecipeHistory.expDelta } },
                { new string[] { "recipe_time", "recipeTime" }, new object[] { data.RecipeHistory.time } },
                { new string[] { "recipe_taste_score", "recipeTasteScore" }, new object[] { data.RecipeHistory.QualityScore } },
                { new string[] { "recipe_realization_score", "recipeRealizationScore" }, new object[] { data.RecipeHistory.realizationScore } },
                { new string[] { "recipe_final_score", "recipeFinalScore" }, new object[] { data.RecipeHistory.finalScore } },
                { new string[] { "game_version", "gameVersion" }, new object[] { VersionCheck.Version } }
            }
        };
    }

    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        SendEvent(eventData, analyticsEventType, callback);
    }
}
