/*
 * Stores a content id, a recipes asset bundle name and a list that pairs each
 * Recipes.RecipePackage with a string on a configuration asset, all read through getters.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Configuration
{
    [CreateAssetMenu(fileName = "RecipesConfigurationNode", menuName = "Configuration/Recipes Configuration Node")]
    public class RecipesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private string contentID = null;

        [SerializeField]
        private string recipesAssetBundleName = null;

        [SerializeField]
        private List<RecipePackageLocalizationMap> recipePackageLocalizationMapping = null;

        public string ContentID => contentID;
        public string RecipesAssetBundleName => recipesAssetBundleName;
        public List<RecipePackageLocalizationMap> RecipePackageLocalizationMapping => recipePackageLocalizationMapping;

        /// <summary>
        /// The empty non-generic subclass gives the serializer a concrete type for the list
        /// elements.
        /// </summary>
        [System.Serializable]
        public class RecipePackageLocalizationMap : SerializablePair<Recipes.RecipePackage, string> {}
    }
}
