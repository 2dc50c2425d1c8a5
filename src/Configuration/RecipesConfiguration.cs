/*
 * Loads recipe assets from the asset bundles that the recipe configuration nodes name, groups them
 * by content ID and records which localization key belongs to each recipe package. Initialize
 * empties every collection and asks Game.AssetBundles to load all the named bundles; the work then
 * continues in RecipeAssetBundlesLoaded when the loader calls back. That method reads each node
 * into the content groups and the package map, then flattens the groups into AllRecipes, sets
 * Initialized and runs the caller's callback once. Until that callback the query methods only see
 * empty collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Configuration
{
    public class RecipesConfiguration
    {
        /// <summary>
        /// Becomes true only once the bundles have loaded and AllRecipes has been filled, just
        /// before the initialization callback runs.
        /// </summary>
        public bool Initialized
        {
            get;
            private set;
        }
        /// <summary>
        /// Built by concatenating every content group after all nodes have been read, so it holds
        /// nothing until loading has finished.
        /// </summary>
        public List<Recipe> AllRecipes
        {
            get;
            private set;
        }

        /// <summary>
        /// Key is a node's ContentID; nodes that share an ID append their recipes to the same list
        /// rather than replacing it.
        /// </summary>
        private Dictionary<string, List<Recipe>> ContentIDGroupedRecipes
        {
            get;
            set;
        }
        /// <summary>
        /// The first node to name a package decides its localization key; later nodes naming the
        /// same package are ignored.
        /// </summary>
        private Dictionary<Recipes.RecipePackage, string> RecipePackageLocalizationMapping
        {
            get;
            set;
        }
        private ConfigurationNodesCollection ConfigurationNodesCollection
        {
            get;
            set;
        }
        /// <summary>
        /// Held only while the bundles load, then cleared after it runs so it is never called
        /// twice.
        /// </summary>
        private Action InitializedCallbackToInvoke
        {
            get;
            set;
        }


        /// <summary>
        /// Replaces all collections with new empty ones before loading starts, so calling it again
        /// discards earlier results. The callback must not be null, because the completion step
        /// invokes it directly.
        /// </summary>
        [CustomInitializeAsync]
        public void Initialize(ConfigurationNodesCollection configurationNodesCollection, Action initialized)
        {
            ConfigurationNodesCollection = configurationNodesCollection;
            InitializedCallbackToInvoke = initialized;
            AllRecipes = new List<Recipe>();
            ContentIDGroupedRecipes = new Dictionary<string, List<Recipe>>();
            RecipePackageLocalizationMapping = new Dictionary<Recipes.RecipePackage, string>();

            TryFetchDataFromConfigurationNodes();
        }

        public void Deinitialize()
        {

        }

        /// <summary>
        /// Finds the recipe by ID first, then returns the key of the first group that contains it;
        /// an unknown ID or an ungrouped recipe gives an empty string.
        /// </summary>
        public string GetContentId(int recipeId)
        {
            Recipe recipe = AllRecipes.Find(f => f.ID == recipeId);

            foreach (string key in ContentIDGroupedRecipes.Keys)
            {
                if (ContentIDGroupedRecipes[key].Contains(recipe))
                    return key;
            }

            return string.Empty;
        }

        /// <summary>
        /// Concatenates the per-ID results, then Distinct drops repeats, so passing the same ID
        /// twice returns each of its recipes once.
        /// </summary>
        public List<Recipe> GetRecipesByContentID(List<string> contentIDs)
        {
            List<Recipe> aggregatedRecipes = new List<Recipe>();

            foreach (var ID in contentIDs)
            {
                aggregatedRecipes.AddRange(GetRecipesByContentID(ID));
            }

            return aggregatedRecipes.Distinct().ToList();
        }

        /// <summary>
        /// Copies into a new list, so callers can change the result without touching the stored
        /// group; an unknown ID gives an empty list.
        /// </summary>
        public List<Recipe> GetRecipesByContentID(string contentID)
        {
            List<Recipe> aggregatedRecipes = new List<Recipe>();

            List<Recipe> recipes = null;
            if (ContentIDGroupedRecipes.TryGetValue(contentID, out recipes))
            {
                aggregatedRecipes.AddRange(recipes);
            }

            return aggregatedRecipes;
        }

        /// <summary>
        /// True only when the group for contentId holds a recipe with this ID; an unknown content
        /// ID gives false.
        /// </summary>
        public bool CheckRecipeBelongContent(string contentId, int recipeId)
        {
            return GetRecipesByContentID(contentId).Exists(e => e.ID == recipeId);
        }

        /// <summary>
        /// Keys follow the enum's declaration order; packages mapped to a null or empty key are
        /// left out.
        /// </summary>
        public List<string> GetLoadedRecipePackageLocalizationPackages()
        {
            List<string> localizationPackages = new List<string>();

            foreach (Recipes.RecipePackage item in GetAvailableRecipePackages())
            {
                string localization = GetRecipePackageLocalizationKey(item);
                if (string.IsNullOrEmpty(localization) == false)
                    localizationPackages.Add(localization);
            }

            return localizationPackages;
        }

        /// <summary>
        /// Walks every value of the enum and keeps those that some node gave a localization entry.
        /// </summary>
        public List<Recipes.RecipePackage> GetAvailableRecipePackages()
        {
            List<Recipes.RecipePackage> availablePackages = new List<Recipes.RecipePackage>();

            foreach (Recipes.RecipePackage item in Enum.GetValues(typeof(Recipes.RecipePackage)).Cast<Recipes.RecipePackage>())
            {
                string _;
                if (IsRecipePackageAvailable(item, out _))
                    availablePackages.Add(item);
            }

            return availablePackages;
        }

        /// <summary>
        /// The out value is empty when the package has no mapping, so callers can use it without a
        /// separate check.
        /// </summary>
        private bool IsRecipePackageAvailable(Recipes.RecipePackage packageType, out string packageLocalization)
        {
            packageLocalization = string.Empty;
            if (RecipePackageLocalizationMapping.ContainsKey(packageType))
            {
                packageLocalization = RecipePackageLocalizationMapping[packageType];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns an empty string for a package that no loaded node mapped.
        /// </summary>
        public string GetRecipePackageLocalizationKey(Recipes.RecipePackage packageType)
        {
            string packageLocalization;
            IsRecipePackageAvailable(packageType, out packageLocalization);

            return packageLocalization;
        }

        /// <summary>
        /// Matches by list membership, not by ID, and returns the first group that holds this exact
        /// recipe, or an empty string.
        /// </summary>
        public string GetRecipeContentID(Recipe recipe)
        {
            foreach (var keyValuePair in ContentIDGroupedRecipes)
            {
                if (keyValuePair.Value.Contains(recipe))
                    return keyValuePair.Key;
            }

            return string.Empty;
        }

        public Recipe FindRecipe(int id)
        {
            return AllRecipes.Find(recipe => recipe.ID == id);
        }

        /// <summary>
        /// Only starts the loading; nothing is read from the bundles until the loader calls
        /// RecipeAssetBundlesLoaded.
        /// </summary>
        private void TryFetchDataFromConfigurationNodes()
        {
            List<RecipesConfigurationNode> configurationNodes = ConfigurationNodesCollection.GetNodes<RecipesConfigurationNode>();

            List<string> assetBundleNames = new List<string>();
            for (int i = 0; i < configurationNodes.Count; i++)
            {
                assetBundleNames.Add(configurationNodes[i].RecipesAssetBundleName);
            }

            Game.AssetBundles.LoadAssetBundles(assetBundleNames, RecipeAssetBundlesLoaded);
        }

        private void RecipeAssetBundlesLoaded()
        {
            // Reads the nodes again from the collection Initialize stored, since only the bundle
            // names were kept before loading.
            List<RecipesConfigurationNode> configurationNodes = ConfigurationNodesCollection.GetNodes<RecipesConfigurationNode>();
            for (int i = 0; i < configurationNodes.Count; i++)
            {
                FetchDataFromAssetBundlesConfigurationNode(configurationNodes[i]);
            }

            // Flattening waits until every node has been read, so recipes from nodes that share a
            // content ID all reach AllRecipes.
            foreach (KeyValuePair<string, List<Recipe>> keyValuePair in ContentIDGroupedRecipes)
            {
                AllRecipes.AddRange(keyValuePair.Value);
            }

            // Initialized is set before the callback so the callback already sees true; the
            // callback is then dropped.
            Initialized = true;
            InitializedCallbackToInvoke();
            InitializedCallbackToInvoke = null;
        }

        private void FetchDataFromAssetBundlesConfigurationNode(RecipesConfigurationNode configurationNode)
        {
            // Creates the group on first sight of a content ID; a second node with that ID reuses
            // it.
            if(ContentIDGroupedRecipes.ContainsKey(configurationNode.ContentID) == false)
                ContentIDGroupedRecipes.Add(configurationNode.ContentID, new List<Recipe>());

            foreach (RecipesConfigurationNode.RecipePackageLocalizationMap localizationMap in configurationNode.RecipePackageLocalizationMapping)
            {
                if(RecipePackageLocalizationMapping.ContainsKey(localizationMap.Key) == false)
                    RecipePackageLocalizationMapping.Add(localizationMap.Key, localizationMap.Value);
            }

            // Relies on the bundle having been loaded by TryFetchDataFromConfigurationNodes before
            // this runs.
            ContentIDGroupedRecipes[configurationNode.ContentID].AddRange(Game.AssetBundles.LoadAllAssets<Recipe>(configurationNode.RecipesAssetBundleName));
        }
    }
}
