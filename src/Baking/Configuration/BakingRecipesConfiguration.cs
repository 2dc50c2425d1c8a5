/*
 * Holds the cake recipe catalogue and matches cakes against it by their dough layer IDs.
 * Initialize creates AllRecipes and reads every BakingRecipesConfigurationNode. It keeps their
 * material data right away and asks for their asset bundles to load. When the bundles arrive,
 * RecipeAssetBundlesLoaded adds a copy of each CakeRecipe asset. Until then AllRecipes is empty,
 * so lookups return their fallbacks: -1, an empty list or the homemade sprite. The material and UV
 * lookups use recipeDatas, which is filled straight away.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using UnityEngine;

namespace Baking.Configuration
{
    public class BakingRecipesConfiguration
    {
        private Sprite homemadeSprite { get; set; }
        public List<CakeRecipe> AllRecipes { get; private set; }
		private List<BakingRecipeConfigurationData> recipeDatas { get; set; }

        /// <summary>
        /// Returns a read-only view of the recipe's hashtag list. An unknown ID gets a new empty
        /// list.
        /// </summary>
        public IReadOnlyList<string> GetRecipeHashtags(int recipeID)
        {
            CakeRecipe foundRecipe = AllRecipes.FirstOrDefault(recipe => recipe.ID == recipeID);
            if (foundRecipe != null)
            {
                return foundRecipe.RecipeDefinedHashtag.AsReadOnly();
            }
            return new List<string>();
        }

        /// <summary>
        /// An unknown ID falls back to the sprite stored under the asset name "-1" in the
        /// dish-render bundle. That sprite is loaded once and then cached in homemadeSprite.
        /// </summary>
        public Sprite GetRecipeImage(int id)
        {
            CakeRecipe foundRecipe = AllRecipes.FirstOrDefault(recipe => recipe.ID == id);
            if (foundRecipe != null)
            {
                return foundRecipe.image;
            }
            if (homemadeSprite == null)
            {
                GetHomeMadeSprite(-1);
            }
            return homemadeSprite;
        }

        /// <summary>
        /// Searches recipes that use this dough and returns the ID of the first component whose
        /// doughs include it. Returns -1 when no recipe has such a component.
        /// </summary>
        public int GetDoughComponent(int doughID)
        {
            foreach (CakeRecipe recipe in AllRecipes)
            {
                if (recipe.RecipeDoughs.Contains(doughID))
                {
                    foreach (BakingRecipeComponent comp in recipe.Components)
                    {
                        if (comp.data.GetComponentDoughs().Contains(doughID))
                        {
                            return comp.ID;
                        }
                    }
                }
            }
            return -1;
        }

        private void GetHomeMadeSprite(int id)
        {
            homemadeSprite = Game.AssetBundles.LoadAsset<Sprite>(AssetBundleType.DISHRENDERS, id.ToString());
        }

        [CustomInitialize]
        private void Initialize(ConfigurationNodesCollection configurationNodesCollection)
        {
            AllRecipes = new List<CakeRecipe>();
            TryFetchDataFromConfigurationNodes();
        }

        /// <summary>
        /// Returns the first recipe, in AllRecipes order, with the same number of dough layers
        /// where every cake dough appears in the recipe. Order is ignored, and repeats are not
        /// counted. For example, a cake with doughs [1,1] matches a recipe with [1,2], because both
        /// counts are 2 and dough 1 is contained.
        /// </summary>
        private int EvaluateSingleCakeWithRecipes(Cake cake)
        {
            List<int> cakeDoughIDs = cake.GetCakeDoughLayersIDs();
            foreach (CakeRecipe recipe in AllRecipes)
            {
                IReadOnlyList<int> recipeDoughIDs = recipe.RecipeDoughs;
                if (recipeDoughIDs.Count == cakeDoughIDs.Count)
                {
                    bool isRecipeOk = true;
                    for (int i = 0; i < cakeDoughIDs.Count; i++)
                    {
                        isRecipeOk &= recipeDoughIDs.Contains(cakeDoughIDs[i]);
                        if (!isRecipeOk)
                        {
                            break;
                        }
                    }
                    if (isRecipeOk)
                    {
                        return recipe.ID;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Every cake in the stack must resolve to the same recipe as the first cake, otherwise the
        /// result is -1. The code reads the first element directly, so the stack list is expected
        /// to be non-empty.
        /// </summary>
        public int EvaluateCakeWithRecipes(Cake bottomCake)
        {
            List<Cake> stackCake = bottomCake.StackingComponent.GetWholeStackCakes();
            int id = EvaluateSingleCakeWithRecipes(stackCake[0]);
            if (stackCake.Count > 1)
            {
                for (int i = 1; i < stackCake.Count; i++)
                {
                    if (EvaluateSingleCakeWithRecipes(stackCake[i]) != id)
                    {
                        return -1;
                    }
                }
            }
            return id;
        }

        public bool CakeMatchesRecipe(Cake bottomCake)
        {
            return EvaluateCakeWithRecipes(bottomCake) != -1;
        }

        /// <summary>
        /// Returns null when no material data exists for the recipe ID. Otherwise the cake-specific
        /// choice is left to the data entry.
        /// </summary>
        public Material GetRecipeDedicatedMaterial(int recipeID, int cakeID)
        {
            var data = recipeDatas.Find(recipe => recipe.RecipeID == recipeID);
            if (data != null)
            {
                return data.GetDedicatedCakeMaterial(cakeID);
            }
            return null;
        }

        public Vector2[] GetRecipeDedicatedMeshUVs(int recipeID, int cakeID)
        {
            var data = recipeDatas.Find(recipe => recipe.RecipeID == recipeID);
            if (data != null)
            {
                return data.GetDedicatedCakeMeshUVs(cakeID);
            }
            return null;
        }

        /// <summary>
        /// Collects one bundle name per node and fills recipeDatas synchronously. The recipes
        /// themselves are only added once the bundle loader calls back.
        /// </summary>
        private void TryFetchDataFromConfigurationNodes()
        {
            List<BakingRecipesConfigurationNode> configurationNodes = Game.Configurations.ConfigurationNodesCollection.GetNodes<BakingRecipesConfigurationNode>();
            List<string> bundleList = new List<string>();
            recipeDatas = new List<BakingRecipeConfigurationData>();
			
            for (int i = 0; i < configurationNodes.Count; i++)
            {
                bundleList.Add(configurationNodes[i].RecipesAssetBundleName);
				recipeDatas.AddRange(configurationNodes[i].RecipesData);
            }
			
            Game.AssetBundles.LoadAssetBundles(bundleList, new System.Action(RecipeAssetBundlesLoaded));
        }

        /// <summary>
        /// Queries the nodes again and adds an instantiated copy of each recipe asset, not the
        /// asset itself.
        /// </summary>
        private void RecipeAssetBundlesLoaded()
        {
            List<BakingRecipesConfigurationNode> configurationNodes = Game.Configurations.ConfigurationNodesCollection.GetNodes<BakingRecipesConfigurationNode>();
            foreach (BakingRecipesConfigurationNode node in configurationNodes)
            {
                List<CakeRecipe> allRecipes = Game.AssetBundles.LoadAllAssets<CakeRecipe>(node.RecipesAssetBundleName);
                foreach (CakeRecipe recipe in allRecipes)
                {
                    AllRecipes.Add(Object.Instantiate(recipe));
                }
            }
        }
    }
}
