/*
 * Replaces a recipe with a new draw of the same workload intensity at the player's fame level. It
 * then updates the juror recipe or the recipe's cooking event before swapping the two in
 * RecipesManager.
 */
using UnityEngine;
using LanleTix;
using WI;

public class RerollPerk : OncePerDayPerk
{
    public void Execute(Recipe toReroll)
    {
        if (!IsUnlock)
        {
            Debug.Log("Perk not unlocked");
            return;
        }

        if (toReroll != null)
        {
            var toSwitch = RecipesManager.Me.TryDrawRecipe(Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel), toReroll.WorkloadIntensity);

            if (toSwitch != null)
            {
                // Drawing the same recipe changes nothing, but it still counts toward the rerolls
                // stat and uses the perk.
                if (toSwitch.recipe.ID != toReroll.ID)
                {
                    if (toReroll.IsJurorRecipe)
                    {
                        EventsManager.Me.SetJurorRecipe(toSwitch);
                    }
                    else
                    {
                        var cookingEvent = EventsManager.Me.GetRecipeEvent(toReroll);

                        if (cookingEvent != null)
                        {
                            cookingEvent.SetRecipe(toSwitch);
                        }
                    }
                    
                    RecipesManager.Me.SwitchRecipes(toSwitch, toReroll);
                }
            }

            BC.GamingPlatforms.GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("REROLLS", 1);
        }

        // Also reached with a null recipe, so the daily use is consumed either way.
        PerkUsed();
    }
}
