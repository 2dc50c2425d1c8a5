/*
 * Collects menu-feature statistics over a session and sends them as one event. Initialize(object)
 * adopts the caller's EventData as the running store and, if the menu was already introduced,
 * records whether it is enabled. The Modify and Notify methods then add to that store during play.
 * Send rebuilds the payload from the store through UpdateData each time and skips sending when
 * nothing has been recorded. The store starts as an empty EventData, so the Modify methods work
 * even before Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class RecipeMenuInfoEvent : AnalyticsEvent, IAnalyticsEvent
{
    internal class EventData
    {
        /// <summary>
        /// A null flag means no decision is known, and UpdateData leaves that key out of the
        /// payload.
        /// </summary>
        public bool? ParticipatedInCreatingMenu { internal get; set; }
        public bool? OldSaveParticipatedInCreatingMenu { internal get; set; }
        /// <summary>
        /// Despite their names, these hold the realtimeSinceStartup moment of the decision.
        /// UpdateData subtracts them from the current time to get a duration.
        /// </summary>
        public float TimeSpentPlayingWithEnabledMenu { internal get; set; }
        public float TimeSpentPlayingWithDisabledMenu { internal get; set; }
        public List<MenuFinalizedDetails> menuFinalizedDetails = new List<MenuFinalizedDetails>();
        public Dictionary<string, (int contestParticipated, int contestTriggered)> ContestsParticipationRatio = new Dictionary<string, (int contestParticipated, int contestTriggered)>();
    }

    private AnalyticsEventData eventData;
    private EventData localData = new EventData();
    private float timeOfParticipationDecision;

    public void Initialize()
    {
        throw new NotSupportedException();
    }

    public void Initialize(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException("value");
        }

        // Replaces the whole store, so anything recorded through the Modify methods before this
        // call is dropped.
        localData = value as EventData
            ?? throw new InvalidCastException("Incorrect cast type");

        if(Game.CurrentClassicGameService.MenuService.wasAlreadyIntroduced)
            localData.ParticipatedInCreatingMenu = Game.CurrentClassicGameService.MenuService.IsMenuEnabled;
    }
    /// <summary>
    /// Builds a fresh payload on every call from the running totals, so a second Send reports
    /// cumulative values, not the change since the last one. Each contest gives two keys. For
    /// example, "Cake" triggered 3 times and played 2 gives number_of_played_Cake = 2 and
    /// number_of_triggered_Cake = 3.
    /// </summary>
    void UpdateData(){
        eventData = new AnalyticsEventData()
        {
            AnalyticsKey = "RecipeMenuEvent",
            DeltaDNAKey = "recipeMenuEvent",

            Data = new Dictionary<string[], object[]>()
        };
        foreach(var entry in localData.ContestsParticipationRatio){
            eventData.Data.Add(new string[] { $"number_of_played_{entry.Key}", $"numberOfPlayed{entry.Key}" }, new object[] { entry.Value.contestParticipated });
            eventData.Data.Add(new string[] { $"number_of_triggered_{entry.Key}", $"numberOfTriggered{entry.Key}" }, new object[] { entry.Value.contestTriggered });
        }
        if(localData.ParticipatedInCreatingMenu != null)
            eventData.Data.Add(new string[] { "participated_in_creating_menu", "participatedInCreatingMenu" }, new object[] { localData.ParticipatedInCreatingMenu });
        if(localData.OldSaveParticipatedInCreatingMenu != null)
            eventData.Data.Add(new string[] { "old_save_participated_in_creating_menu", "oldSaveParticipatedInCreatingMenu" }, new object[] { localData.OldSaveParticipatedInCreatingMenu });
        // Only the duration for the current choice is sent. For a decision at 100 s and a Send at
        // 400 s, the value is 300. If only Initialize set the flag, the start time is whatever the
        // EventData held, 0 by default.
        if(localData.ParticipatedInCreatingMenu != null){
            if(localData.ParticipatedInCreatingMenu == true)
                eventData.Data.Add(new string[] { "time_spent_playing_with_enabled_menu", "timeSpentPlayingWithEnabledMenu" }, new object[] { Time.realtimeSinceStartup-localData.TimeSpentPlayingWithEnabledMenu});
            if(localData.ParticipatedInCreatingMenu == false)
                eventData.Data.Add(new string[] { "time_spent_playing_with_disabled_menu", "timeSpentPlayingWithDisabledMenu" }, new object[] { Time.realtimeSinceStartup-localData.TimeSpentPlayingWithDisabledMenu});
        }
        // Keys are new string arrays, which compare by reference, so two entries for the same day
        // add separate pairs instead of colliding.
        foreach(var details in localData.menuFinalizedDetails){
            eventData.Data.Add(new string[] { $"fame_level_on_day_{details.day}", $"fameLevelOnDay{details.day}" }, new object[] { details.fameLevel });
            // Recipe IDs are joined with a trailing ';'. IDs 4 and 7 give "4;7;", and an empty
            // list gives "".
            string selectedRecipeIDs = "";
            foreach (var recipeID in details.selectedRecipes){
                selectedRecipeIDs += recipeID + ";";
            }
            eventData.Data.Add(new string[] { $"selected_Recipes_ID_on_day_{details.day}", $"selectedRecipesidOnDay{details.day}" }, new object[] { selectedRecipeIDs });
            eventData.Data.Add(new string[] { $"money_on_end_of_{details.day}_day", $"moneyOnEndOf{details.day}Day" }, new object[] { details.cookingPoints });
            // Sends eligible minus promoted. For example, 10 eligible and 3 promoted gives 7.
            eventData.Data.Add(new string[] { $"nonPromoted_Available_Products_on_{details.day}_day", $"nonPromotedAvailableProductsOn{details.day}Day" }, new object[] { details.productsEligibleToBePromoted - details.promotedProducts });
        }
    }

    /// <summary>
    /// Stores the choice and uses timeOfDecision as the start of the matching duration. The other
    /// start time is set to -1, and it is not reported while the flag keeps this value.
    /// </summary>
    public void ModifyParticipatedInCreatingMenu(bool tookPart, float timeOfDecision){
        localData.ParticipatedInCreatingMenu = tookPart;
        if(tookPart){
            localData.TimeSpentPlayingWithEnabledMenu = timeOfDecision;
            localData.TimeSpentPlayingWithDisabledMenu = -1;
        }else{
            localData.TimeSpentPlayingWithEnabledMenu = -1;
            localData.TimeSpentPlayingWithDisabledMenu = timeOfDecision;
        }
    }

    public void NotifyOldSaveParticipatedInCreatingMenu(){
        localData.OldSaveParticipatedInCreatingMenu = true;
    }
    /// <summary>
    /// Creates a zeroed counter the first time a contest is seen. Every call counts a trigger, and
    /// only a participated call counts a play. Calls true, false, true give (2, 3). Tuples are
    /// values, so the entry is reassigned rather than changed in place.
    /// </summary>
    public void ModifyContestsParticipationRatio(string contestName, bool participated){
        if(!localData.ContestsParticipationRatio.Keys.Contains(contestName)){
            localData.ContestsParticipationRatio.Add(contestName, (0,0));
        }
        localData.ContestsParticipationRatio[contestName] = participated ? (localData.ContestsParticipationRatio[contestName].contestParticipated + 1, localData.ContestsParticipationRatio[contestName].contestTriggered + 1) : (localData.ContestsParticipationRatio[contestName].contestParticipated, localData.ContestsParticipationRatio[contestName].contestTriggered + 1);
    }

    /// <summary>
    /// Appends without checking for an existing entry for the same day.
    /// </summary>
    public void ModifyMenuFinalizedDetails(MenuFinalizedDetails menuDetails){
        localData.menuFinalizedDetails.Add(menuDetails);
    }

    /// <summary>
    /// Data is empty only when no contest, no menu flag, no old-save flag and no finalized day has
    /// been recorded. Both outcomes are logged.
    /// </summary>
    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        UpdateData();
        if(eventData.Data.Count == 0){
            Debug.Log("Analytics data of RecipeMenu is empty, not sending");
            return;
        }
        SendEvent(eventData, analyticsEventType, callback);
        Debug.Log("Analytics data of RecipeMenu has been sent");
    }
}
