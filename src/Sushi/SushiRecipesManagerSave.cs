/*
 * Save pack for the recipe manager. Set snapshots every recipe entry, the unlocked set ids and the
 * product ids that are currently available. AfterLoad hands the pack back to the current game's
 * recipe manager. It carries no binary payload.
 */
using System;
using System.Collections.Generic;

namespace Sushi
{
    [Serializable]
    public class SushiRecipesManagerSave : ISavePack
    {
        public List<RecipeData> unlockedRecipes = new();
        public List<int> unlockedSets = new();
        public List<int> unlockedProducts = new();

        public ISavePack Set(SushiRecipesManager manager)
        {
            unlockedRecipes.Clear();
            // Recipes lists every entry, not only unlocked ones, so locked entries with cached
            // state or upgrade levels are saved too.
            unlockedRecipes.AddRange(manager.Recipes);
            unlockedSets.Clear();
            unlockedSets.AddRange(manager.UnlockedSets);
            unlockedProducts.Clear();
            unlockedProducts.AddRange(ProductsManager.Me.GetAvailableProductsIDs());
            
            return this;
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            // Returning false with no data tells the caller this pack has no binary part.
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data) { }
        
        public void BeforeSave() { }

        public void AfterLoad()
        {
            // Both null-conditionals skip restoring when there is no current game service or no
            // recipe manager.
            Game.CurrentSushiGameService?.Recipes?.SetDataFromSave(this);
        }
    }
}
