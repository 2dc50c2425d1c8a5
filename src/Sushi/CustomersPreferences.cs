/*
 * Builds the list of ingredient ids that customers may prefer, and picks from that list. The
 * provider rebuilds its list from the unlocked recipes whenever a recipe unlocks or the recipe
 * manager loads from a save. It only does this after Init has subscribed it, and Deinit removes
 * those subscriptions. The static helpers then choose an ingredient, favouring the ones used least
 * often, and a recipe rarity weighted by configuration.
 */
using System.Collections.Generic;
using System.Linq;
using LanleTix;

namespace Sushi
{
    public class CustomersPreferencesProductsProvider
    {
        private readonly global::Configuration.SushiCustomersPreferencesConfig config;
        private readonly SushiRecipesManager sushiRecipesManager;

        /// <summary>
        /// Read this again after each rebuild. The rebuild ends by assigning a new list, so a
        /// reference kept from earlier still shows the old contents.
        /// </summary>
        public IReadOnlyList<int> AvailableProducts => availableProducts;
        private List<int> availableProducts = new();

        public CustomersPreferencesProductsProvider(global::Configuration.SushiCustomersPreferencesConfig config,
            SushiRecipesManager sushiRecipesManager)
        {
            this.config = config;
            this.sushiRecipesManager = sushiRecipesManager;
        }

        public void Init()
        {
            sushiRecipesManager.RecipeUnlocked += RecipesOnRecipeUnlocked;
            sushiRecipesManager.LoadedFromSave += UpdateAvailableIngredients;
            // Subscribing alone would leave the list empty until an event fires, so it is filled
            // once right away.
            UpdateAvailableIngredients();
        }

        public void Deinit()
        {
            sushiRecipesManager.RecipeUnlocked -= RecipesOnRecipeUnlocked;
            sushiRecipesManager.LoadedFromSave -= UpdateAvailableIngredients;
        }

        private void RecipesOnRecipeUnlocked(int recipeId)
        {
            UpdateAvailableIngredients();
        }
        
        /// <summary>
        /// Recipes that the configuration cannot find are skipped. Each required product is
        /// recorded as its base product when ProductGroupHelpers has one, and otherwise as itself.
        /// Excluded ids are then dropped, then ids whose product group type is not allowed, and
        /// finally duplicates, since several recipes can share a product.
        /// </summary>
        private void UpdateAvailableIngredients()
        {
            availableProducts.Clear();
            IEnumerable<int> unlockedRecipes = Game.CurrentSushiGameService.Recipes.UnlockedRecipes;
            foreach (int unlockedRecipeId in unlockedRecipes)
            {
                SushiRecipe recipe = Game.Configurations.Sushi.Recipes.GetSushiRecipe(unlockedRecipeId);
                if (recipe == null)
                {
                    continue;
                }

                foreach (SushiRecipeProductRecord productRecord in recipe.RequiredProducts)
                {
                    if (ProductGroupHelpers.TryGetBaseProduct(productRecord.ProductData.ProductId, out int baseProductId))
                    {
                        availableProducts.Add(baseProductId);
                    }
                    else
                    {
                        availableProducts.Add(productRecord.ProductData.ProductId);
                    }
                }
            }

            availableProducts.RemoveAll(x => config.ExcludedProductIds.Contains(x));
            availableProducts.RemoveAll(x => !config.AllowedProductTypes.Contains(ProductsManager.Me.GetProductGroup(x).type));
            availableProducts = availableProducts.Distinct().ToList();
        }
    }

    public static class CustomersPreferencesHelpers
    {
        /// <summary>
        /// These scratch collections are shared by every call and cleared at the start of each one,
        /// so a call must finish before the next begins.
        /// </summary>
        private static readonly Dictionary<int, int> productIdOccurrenceHelper = new();
        private static readonly List<Rarity> rarityHelper = new();

        /// <summary>
        /// Returns a random product among those with the fewest uses. Example: available [1,2,3],
        /// previously used [1,1,2] and ignored [3] give counts {1:2, 2:1, 3:0}. Removing 3 leaves a
        /// minimum of 1, so 2 is returned. A duplicate id in availableProducts makes Add throw. If
        /// nothing is left after the ignored ids are removed, Min throws on the empty set.
        /// </summary>
        public static int GetRandomPreferredIngredient(
            IReadOnlyList<int> availableProducts,
            IReadOnlyList<int> previouslyUsedProducts,
            IReadOnlyList<int> ignoredProducts)
        {
            productIdOccurrenceHelper.Clear();
            for (int i = 0; i < availableProducts.Count; i++)
            {
                int productId = availableProducts[i];
                productIdOccurrenceHelper.Add(productId, 0);
            }

            for (int i = 0; i < previouslyUsedProducts.Count; i++)
            {
                int productId = previouslyUsedProducts[i];
                // Uses of products that are not on offer are not counted.
                if (productIdOccurrenceHelper.ContainsKey(productId))
                {
                    productIdOccurrenceHelper[productId]++;
                }
            }

            for (int i = 0; i < ignoredProducts.Count; i++)
            {
                int productId = ignoredProducts[i];
                productIdOccurrenceHelper.Remove(productId);
            }

            int numberOfOccurrences = productIdOccurrenceHelper.Values.Min();
            return productIdOccurrenceHelper.Where(x => x.Value == numberOfOccurrences).RandomElement().Key;
        }

        /// <summary>
        /// Each unlocked recipe adds its rarity to the list as many times as its configured weight.
        /// A rarity's share therefore grows with both its weight and the number of unlocked recipes
        /// that have it. Two Common recipes of weight 3 and one Rare recipe of weight 1 give six
        /// Common entries and one Rare. Recipes missing from the config, or with no weight entry,
        /// add nothing. An empty list yields Common.
        /// </summary>
        public static Rarity GetRandomPreferredRecipeRarity(global::Configuration.SushiCustomersPreferencesConfig config, SushiRecipesManager recipesManager)
        {
            rarityHelper.Clear();

            IEnumerable<int> recipes = recipesManager.UnlockedRecipes;
            foreach (int recipeId in recipes)
            {
                if (!recipesManager.Config.TryGetSushiRecipe(recipeId, out SushiRecipe recipe))
                {
                    continue;
                }

                Rarity rarity = recipe.RecipeRarity;
                int weight;
                if (!config.TryGetRecipeRaritySelectionWeight(rarity, out weight))
                {
                    continue;
                }

                for (int i = 0; i < weight; i++)
                {
                    rarityHelper.Add(rarity);
                }
            }

            if (rarityHelper.Count <= 0)
            {
                return Rarity.Common;
            }

            return rarityHelper.RandomElement();
        }

    }
}
