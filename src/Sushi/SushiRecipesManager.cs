/*
 * Tracks per-recipe data (unlock state, upgrade level, cached product availability) and unlocked
 * set ids, and takes part in saving. Initialize builds the dictionary, unlocks the start recipes
 * quietly, drops ids unknown to the configuration, unlocks sets whose components are all unlocked,
 * and subscribes to product unlocks. Product availability is cached per recipe and reset lazily: a
 * product unlock only raises a dirty flag, and the next availability query clears the cached state
 * of locked recipes. Loading a save overwrites entries, merges sets and passes product unlocks to
 * a coroutine that waits until a game is running.
 */
using Sushi.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using LanleTix.WILinq;
using Initialization;

namespace Sushi
{
    public class SushiRecipesManager : Initialization.IInitializable,
                                       ISaveable
    {
        public const int MAX_UPGRADE_LEVEL = 5;
        
        /// <summary>
        /// A scratch list shared by CheckProductsAvailable and UnlockRecipeAndIngredients. Each of
        /// them clears it before use.
        /// </summary>
        private readonly List<int> recipeProductsCache = new();
        private readonly HashSet<int> unlockedSets = new();
        private ProductsManager subscribedProductsManager;
        private bool productsDirty;
        /// <summary>
        /// Null before Initialize and after Deinitialize, so any member that reads it needs the
        /// manager to be initialized.
        /// </summary>
        private Dictionary<int /*RecipeId*/, RecipeData> recipes;

        public event Action<int> RecipeUnlocked;
        public event Action<int> SetUnlocked;
        public event Action LoadedFromSave;
        
        public IEnumerable<RecipeData> Recipes => recipes.Values;
        public IEnumerable<int /*RecipeId*/> UnlockedRecipes => recipes.Where(x => x.Value.IsUnlocked).Select(x => x.Key);
        public SushiRecipesConfiguration Config => Game.Configurations.Sushi.Recipes;
        public IEnumerable<int /*RecipeId*/> UnlockedSets => unlockedSets;
        public bool Initialized { get; private set; }
        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;

        public void Initialize(Action initialized)
        {
            this.AssertNotInitialized();
            Game.SaveLoadManager.RegisterToSave(this);
            
            recipes = new Dictionary<int /*RecipeId*/, RecipeData>();
            unlockedSets.Clear();
            productsDirty = true;

            foreach (var sushiRecipe in Game.Configurations.Sushi.Recipes.RecipesUnlockedAtStart)
            {
                // Start recipes are unlocked without events and without set checks, and the sets
                // are checked once after the loop.
                UnlockRecipe(sushiRecipe.RecipeId, false, false);
            }
            
            RemoveInvalidRecipes();
            UnlockAvailableSets();

            subscribedProductsManager = ProductsManager.Me;
            subscribedProductsManager.ProductUnlocked += OnProductUnlocked;

            Initialized = true;
            initialized?.Invoke();
        }

        public void Deinitialize()
        {
            this.AssertInitialized();
            Initialized = false;
            Game.SaveLoadManager.UnregisterFromSave(this);

            recipes = null;

            if (subscribedProductsManager != null)
            {
                subscribedProductsManager.ProductUnlocked -= OnProductUnlocked;
                subscribedProductsManager = null;
            }
        }

        private void RemoveInvalidRecipes()
        {
            // The keys are copied with ToList because removing from a dictionary while enumerating
            // its keys would throw.
            foreach (var recipeId in recipes.Keys.ToList())
            {
                if (!Game.Configurations.Sushi.Recipes.TryGetSushiRecipe(recipeId, out var recipe))
                {
                    recipes.Remove(recipeId);
                }
            }
        }
        
        private void OnProductUnlocked(int productId)
        {
            // Only a flag is set here. The cached states are reset on the next
            // AreRecipeProductsUnlocked call.
            productsDirty = true;
        }
        
        public ISavePack SaveYourself()
        {
            return new SushiRecipesManagerSave().Set(this);
        }
        
        /// <summary>
        /// Saved entries replace ones created at initialization, so a start recipe keeps its saved
        /// upgrade level.
        /// </summary>
        public void SetDataFromSave(SushiRecipesManagerSave saveData)
        {
            foreach (var data in saveData.unlockedRecipes)
            {
                // Saved entries overwrite existing ones with the same id, and the loaded objects
                // become the live entries.
                recipes[data.RecipeId] = data;
            }

            // A union keeps sets that were unlocked during initialization along with the saved
            // ones.
            unlockedSets.UnionWith(saveData.unlockedSets);
            
            RemoveInvalidRecipes();

            // The saved product ids are applied only once the predicate GameManager.DuringGame
            // holds, rather than during loading.
            Game.Coroutines.StartWaitForPredicate(
                () => GameManager.DuringGame,
                () => ProductsManager.Me.UnlockProducts(saveData.unlockedProducts, false),
                0.0f);

            LoadedFromSave?.Invoke();
        }
        
        /// <summary>
        /// A recipe with no entry counts as locked.
        /// </summary>
        public bool IsUnlocked(SushiRecipe recipe) => recipes.TryGetValue(recipe.RecipeId, out var data) && data.IsUnlocked;
        
        public bool IsUnlocked(SushiSet set) => unlockedSets.Contains(set.RecipeId);

        private void UnlockAvailableSets()
        {
            foreach (var set in Game.Configurations.Sushi.Recipes.Sets)
            {
                if (!IsUnlocked(set) && AreSetComponentsUnlocked(set))
                {
                    UnlockSet(set.RecipeId);
                }
            }
        }

        private void UnlockSet(int setId)
        {
            unlockedSets.Add(setId);
            SetUnlocked?.Invoke(setId);
        }

        private bool AreSetComponentsUnlocked(SushiSet set)
        {
            // Any element whose recipe id is missing from the configuration, or whose recipe is
            // locked, fails the set. A set with no elements passes.
            for (int i = 0; i < set.SushiSetElements.Count; i++)
            {
                var setElement = set.SushiSetElements[i];

                if (!Config.TryGetSushiRecipe(setElement.RecipeId, out var sushiRecipe) || !IsUnlocked(sushiRecipe))
                {
                    return false;
                }
            }

            return true;
        }

        public bool AreRecipeProductsUnlocked(int recipeId)
        {
            return Config.TryGetSushiRecipe(recipeId, out var sushiRecipe) && AreRecipeProductsUnlocked(sushiRecipe);
        }
        
        public bool AreRecipeProductsUnlocked(SushiRecipe recipe)
        {
            // The reset runs before the lookup so that a product unlocked since the last query is
            // taken into account. Entries of unlocked recipes keep their cached state.
            CheckProductsDirty();

            // Querying creates an entry even for a locked recipe, and that entry is then included
            // in saves, because Recipes lists every value.
            var data = GetOrCreateData(recipe.RecipeId);
            if (data.ProductsUnlockedState == RecipeData.STATE_UNKNOWN)
            {
                var isAvailable = CheckProductsAvailable(subscribedProductsManager, recipe);
                data.SetProductsAvailable(isAvailable);
            }

            return data.ProductsUnlockedState == RecipeData.STATE_AVAILABLE;
        }

        private void CheckProductsDirty()
        {
            if (productsDirty)
            {
                foreach (var value in recipes.Values)
                {
                    if (!value.IsUnlocked)
                    {
                        value.ProductsUnlockedState = RecipeData.STATE_UNKNOWN;
                    }
                }

                productsDirty = false;
            }
        }

        private bool CheckProductsAvailable(ProductsManager productsManager, SushiRecipe recipe)
        {
            recipeProductsCache.Clear();
            recipe.AppendRecipeRequiredProducts(recipeProductsCache);
            // Every collected id must be unlocked in the products manager. A recipe that requires
            // no products counts as available.
            return recipeProductsCache.ToStructEnumerator().All(
                (recipeId, productManager) => productManager.IsProductUnlocked(recipeId), productsManager);
        }
        
        public void UnlockRecipeAndIngredients(SushiRecipe recipe)
        {
            recipeProductsCache.Clear();
            recipe.AppendRecipeRequiredProducts(recipeProductsCache);

            foreach (var productId in recipeProductsCache)
            {
                // The required products are unlocked before the recipe, so the recipe's unlock and
                // its set check happen with the ingredients already available.
                subscribedProductsManager.UnlockProduct(productId, false);
            }
            
            UnlockRecipe(recipe.RecipeId);
        }
        
        public bool UnlockRecipe(int recipeId, bool raiseEvent = true, bool unlockSets = true)
        {
            // The unlock event and the set check run only when RecipeData.Unlock reports success.
            var success = GetOrCreateData(recipeId).Unlock();
            
            if (success && raiseEvent)
            {
                RecipeUnlocked?.Invoke(recipeId);
            }

            if (success && unlockSets)
            {
                UnlockAvailableSets();
            }
            
            return success;
        }

        public void UnlockRecipes(List<int> recipeIds)
        {
            foreach (var recipeId in recipeIds)
            {
                // Each recipe raises its own event, but set unlocking runs once after all of them.
                UnlockRecipe(recipeId, raiseEvent: true, unlockSets: false);
            }
            
            UnlockAvailableSets();
        }
        
        public int GetRecipeUpgradeLevel(int recipeId)
        {
            return recipes.TryGetValue(recipeId, out var data) ? data.UpgradeLevel : 0;
        }
        
        public int UpgradeRecipe(int recipeId, int value, bool unlockSets = true)
        {
            var data = GetOrCreateData(recipeId);
            var wasUnlocked = data.IsUnlocked;
            // The increase is capped so the level never passes MAX_UPGRADE_LEVEL. For example,
            // level 3 plus 5 gives Min(5, 2) = 2, ending at 5; a negative value passes through and
            // lowers the level.
            value = Mathf.Min(value, MAX_UPGRADE_LEVEL - data.UpgradeLevel);
            data.UpgradeLevel += value;
            
            // The event fires only when this upgrade changes the recipe from locked to unlocked.
            if (!wasUnlocked && data.IsUnlocked)
            {
                RecipeUnlocked?.Invoke(recipeId);

                if (unlockSets)
                {
                    UnlockAvailableSets();
                }
            }
            
            return data.UpgradeLevel;
        }

        private RecipeData GetOrCreateData(int recipeId)
        {
            if (!recipes.TryGetValue(recipeId, out var data))
            {
                data = new RecipeData
                {
                    RecipeId = recipeId,
                };
                recipes.Add(recipeId, data);
            }

            return data;
        }

        public void MaxUpgradeAllRecipes()
        {
            foreach (var recipe in Game.Configurations.Sushi.Recipes.SushiRecipes)
            {
                // The set check is skipped for each recipe and done once after the loop.
                Game.CurrentSushiGameService.Recipes.UpgradeRecipe(recipe.RecipeId, MAX_UPGRADE_LEVEL, false);
            }
            
            UnlockAvailableSets();
        }
    }
}
