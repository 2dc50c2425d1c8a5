/*
 * Each frame, if the recipe is absent from the current recipes and the history has no run of it
 * with at least minimumStars, scaled time accumulates. Past delay seconds, the timer resets, time
 * skips to the next day phase, and the recipe starts again with the recipes manager set active.
 */
using System.Linq;
using Pizza;

using UnityEngine;
using WI;

namespace CS.CookingSchool
{
    public class CookSchoolStartRecipeInLoopUnlessItHasStars : MonoBehaviour
    {
        public int recipeId;
        public int minimumStars;

        public float delay = 2f;
        private float delayTimePassed;

        public void Update()
        {
            var isPending = !LanleTix.TemporalSingleton<RecipesManager>.Me.currentRecipes.Any(x => x.ID == recipeId);
            var hasEnough = PlayerStats
                .Me.recipesHistory.Where(x => x.ID == recipeId)
                .Any(x => x.stars >= minimumStars);

            if (isPending && !hasEnough)
            {
                delayTimePassed += Time.deltaTime;

                if (delayTimePassed > delay)
                {
                    delayTimePassed = 0f;

                    Game.CurrentGameService.Time.SkipToNextDayPhase();
                    LanleTix.TemporalSingleton<RecipesManager>.Me.StartRecipe(recipeId);
                    LanleTix.TemporalSingleton<RecipesManager>.Me.active = true;
                }
            }
        }
    }
}
