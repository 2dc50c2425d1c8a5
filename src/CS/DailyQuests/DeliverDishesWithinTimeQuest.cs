/*
 * Completes when the last N served dishes fall within a time window on one day, checking after
 * every finished recipe; Initialize reads N and the window from the quest data.
 */
using System.Collections.Generic;
using UnityEngine;
using WI;

namespace CS.DailyQuests
{
    public class DeliverDishesWithinTimeQuest : BaseDailyQuest
    {
        public int numberOfDishesToGiveOut;
        public float timeInSeconds;
        
        public override void StartQuest()
        {
            base.StartQuest();
            RecipesManager.Me.OnRecipeEnd += CheckDishes;
        }

        void CheckDishes(Recipes.RecipeScoreData last)
        {
            bool res = true;
            List<Recipes.RecipeHistory> history = PlayerStats.Me.recipesHistory;

            if (history.Count < numberOfDishesToGiveOut)
            {
                return;
            }

            // The dish N places back from the end: with 5 entries and N = 3, history[2] is the
            // first of the last three.
            Recipes.RecipeHistory firstHistSnapshot = history[history.Count - numberOfDishesToGiveOut];

            if (last.dayNum == firstHistSnapshot.dayNum && last.serveTime - firstHistSnapshot.serveTime <= timeInSeconds)
            {
                // Unsubscribes once met, so later dishes don't re-run the check.
                RecipesManager.Me.OnRecipeEnd -= CheckDishes;
                Completed |= res;
            }
        }

        public override void Initialize(DailyQuest dailyQuestData)
        {
            base.Initialize(dailyQuestData);
            numberOfDishesToGiveOut = dailyQuestData.IntParams[0];
            timeInSeconds = dailyQuestData.FloatParams[0];
        }
    }
}
