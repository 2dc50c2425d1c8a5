/*
 * Creates an asset holding the name of the pizza recipes asset bundle, set in the Inspector.
 */
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "PizzaRecipesConfigurationNode",
        menuName = "Configuration/Pizza/Pizza Recipes Configuration Node")]
    public class PizzaRecipesConfigurationNode : ScriptableObjectConfigurationNode
    {
        public string RecipesAssetBundleName => recipesAssetBundleName;

        [SerializeField]
        private string recipesAssetBundleName;
    }
}
