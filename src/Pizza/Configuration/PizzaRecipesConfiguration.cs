/*
 * Loads pizza recipe assets from the asset bundles listed in the recipe configuration nodes and
 * keeps instantiated copies for lookup by ID and type. Initialize requests the bundles, and
 * RecipeAssetBundlesLoaded fills AllRecipes once loading completes. Lookups made before then find
 * nothing.
 */
using System.Collections.Generic;
using Configuration;
using UnityEngine;
using UnityEngine.Assertions;
using System;
using System.Linq;

namespace Pizza.Configuration
{
    public class PizzaRecipesConfiguration
    {
        #region Properties
        public List<PizzaRecipeBase> AllRecipes { get; private set; }
        #endregion
        
        #region Initialize
        [CustomInitialize]
        public void Initialize(ConfigurationNodesCollection configurationNodesCollection)
        {
            AllRecipes = new List<PizzaRecipeBase>();
            TryFetchDataFromConfigurationNodes(configurationNodesCollection);
        }
        #endregion

        public PizzaRecipeBase GetRecipe(int id, PizzaRecipeType recipeType)
        {
            // A match needs both the ID and the type, because one ID may exist under several
            // recipe types. Returns null when nothing matches.
            return AllRecipes.Find(recipe => recipe.ID == id && recipe.RecipeType == recipeType);
        }

        public IEnumerable<PizzaRecipeBase> GetRecipes(PizzaRecipeType recipesType)
        {
            // A deferred LINQ query that is evaluated on enumeration, against AllRecipes as it
            // stands at that moment.
            return AllRecipes.Where(recipe => recipe.RecipeType == recipesType);
        }

        private void TryFetchDataFromConfigurationNodes(ConfigurationNodesCollection configurationNodesCollection)
        {
            var nodes = configurationNodesCollection.GetNodes<PizzaRecipesConfigurationNode>();
            
            var assetBundles = new List<string>();
            for (var i = 0; i < nodes.Count; i++)
            {
                assetBundles.Add(nodes[i].RecipesAssetBundleName);
            }
            
            // The load finishes later and reports back through the callback. AllRecipes is filled
            // only at that point.
            Game.AssetBundles.LoadAssetBundles(assetBundles, RecipeAssetBundlesLoaded);
        }

        private void RecipeAssetBundlesLoaded()
        {
            var pizzaRecipeNodes = Game.Configurations.ConfigurationNodesCollection.GetNodes<PizzaRecipesConfigurationNode>();

            foreach (var pizzaRecipesConfigurationNode in pizzaRecipeNodes)
            {
                var prefabs = Game.AssetBundles.LoadAllAssets<PizzaRecipeBase>(pizzaRecipesConfigurationNode.RecipesAssetBundleName);

                foreach (var templatePrefab in prefabs)
                {
                    // Each asset is instantiated, so a recipe can change at runtime without
                    // altering the loaded asset.
                    AllRecipes.Add(UnityEngine.Object.Instantiate(templatePrefab));
                }
            }
        }
    }
}
