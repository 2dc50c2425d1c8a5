/*
 * Tab for spawning finished dishes, offered while RecipesManager.Me exists. A recipe ID typed as
 * text is resolved through the recipe configuration. Spawning goes through one
 * DebugSpawnFinishedDish, created on first use and then reused.
 */
namespace DebugOptions
{
    public class DishSpawner : IDependableDebugDrawer
    {
        private Recipe recipeToSpawn;

        private string dishToSpawn = "";
        
        private bool canSpawn;
        
        private CS.DebugInternal.DebugSpawnFinishedDish dishSpawner;

        private UnityEngine.Vector2 recipesPos;

        public bool CanDraw => RecipesManager.Me != null;

        public string DebugName => "DishSpawner";

        public void DrawContent()
        {
          
        }

        private bool CanSpawnRecipe(string recipeID, out Recipe recipe)
        {
            recipe = null;
            // Text that is not a number, or a number with no matching recipe, returns false and
            // leaves recipe null.
            if (int.TryParse(recipeID, out int id))
            {
                recipe = Game.Configurations.Common.Recipes.FindRecipe(id);
                return recipe != null;
            }

            return false;
        }
        
        private void SpawnDish(Recipe recipe)
        {
            if (this.dishSpawner == null)
            {
                this.dishSpawner = new CS.DebugInternal.DebugSpawnFinishedDish(Game.Configurations.Common.KitchenInput.ClickableLayer, Game.Coroutines);
            }
            this.dishSpawner.SpawnDish(recipe.ID);
        }
    }
}
