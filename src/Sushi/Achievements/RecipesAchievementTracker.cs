/*
 * Unlocks two recipe achievements outside sandbox mode: one when every configured sushi recipe is
 * unlocked and one when a legendary recipe is unlocked. Init checks the all-recipes condition at
 * once, so a save that already qualifies unlocks it. Each recipe-unlocked event then rechecks both
 * conditions. The legendary check runs only from the event, so legendary recipes unlocked before
 * Init do not trigger it.
 */
using BC.GamingPlatforms;
using System.Linq;
using LanleTix;

namespace Sushi.Achievements
{
    public class RecipesAchievementTracker : ISushiAchievementTracker
    {
        private const string GACHA_GURU_ACHIEVEMENT_KEY = "DLC_SUSHI_GACHA_GURU";
        private const string SUSHI_MASTER_ACHIEVEMENT_KEY = "DLC_SUSHI_SUSHI_MASTER";

        public void Init()
        {
            TryUnlockAllRecipesUnlocked();

            Game.CurrentSushiGameService.Recipes.RecipeUnlocked += RecipesOnRecipeUnlocked;
        }

        public void Deinit()
        {
            Game.CurrentSushiGameService.Recipes.RecipeUnlocked -= RecipesOnRecipeUnlocked;
        }

        private void RecipesOnRecipeUnlocked(int recipeId)
        {
            TryUnlockAllRecipesUnlocked();

            TryUnlockLegendaryRecipeUnlocked(recipeId);
        }

        private void TryUnlockAllRecipesUnlocked()
        {
            if (Singleton<GameManager>.Me.IsSandboxMode)
            {
                return;
            }

            // All returns true for an empty recipe list.
            if (Game.Configurations.Sushi.Recipes.SushiRecipes.All(x => Game.CurrentSushiGameService.Recipes.IsUnlocked(x)))
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement(SUSHI_MASTER_ACHIEVEMENT_KEY);
            }
        }

        private void TryUnlockLegendaryRecipeUnlocked(int unlockedRecipeId)
        {
            if (Singleton<GameManager>.Me.IsSandboxMode)
            {
                return;
            }

            // An id that is not among the configured sushi recipes gives null and unlocks nothing.
            var unlockedRecipe = Game.Configurations.Sushi.Recipes.SushiRecipes.FirstOrDefault(x => x.RecipeId == unlockedRecipeId);
            if (unlockedRecipe != null && unlockedRecipe.RecipeRarity == Rarity.Legendary)
            {
                GamingPlatformManager.StatsAchievements.UnlockAchievement(GACHA_GURU_ACHIEVEMENT_KEY);
            }
        }
    }
}
