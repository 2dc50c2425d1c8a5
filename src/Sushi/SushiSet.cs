/*
 * Defines a sushi set asset: its recipe id, a list of elements each with a product count and
 * recipe id, a localization id and two icon references. The icon properties load the sprite from
 * its asset bundle reference on every read. Extras count and set size come from the recipes
 * configuration, given this set. GetElementsCount adds up product counts over the elements.
 */
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;
using UnityEngine.Serialization;

namespace Sushi
{
    [CreateAssetMenu(fileName = "SushiSets", menuName = "Sushi/Sushi Set")]
    public class SushiSet : ScriptableObject
    {
        [SerializeField]
        private int recipeId;
        [SerializeField]
        private List<SushiSetElement> sushiSetElements;

        public int RecipeId => recipeId;
        public IReadOnlyList<SushiSetElement> SushiSetElements => sushiSetElements;

        [SerializeField]
        private string localizationId;
        /// <summary>
        /// Data serialized under the old field name iconAssetReference still loads into the small
        /// icon reference.
        /// </summary>
        [FormerlySerializedAs("iconAssetReference")]
        [SerializeField]
        private AssetBundleAssetReference smallIconAssetReference;
        [SerializeField]
        private AssetBundleAssetReference bigIconAssetReference;

        public string LocalizationId => localizationId;
        /// <summary>
        /// Each read calls LoadAsset again instead of keeping the sprite in a field.
        /// </summary>
        public Sprite SmallIcon => smallIconAssetReference.LoadAsset<Sprite>();
        public Sprite BigIcon => bigIconAssetReference.LoadAsset<Sprite>();

        public int GetExtrasCount()
        {
            return Game.Configurations.Sushi.Recipes.GetSetExtrasCount(this);
        }

        public SushiSetSize GetSetSize()
        {
            return Game.Configurations.Sushi.Recipes.GetSetSize(this);
        }
        
        /// <summary>
        /// Counts products, not elements: elements with counts 2, 3 and 1 give 6, and an empty list
        /// gives 0.
        /// </summary>
        public int GetElementsCount()
        {
            int productCount = 0;
            for (int i = 0; i < sushiSetElements.Count; i++)
            {
                SushiSetElement element = sushiSetElements[i];
                productCount += element.ProductCount;
            }

            return productCount;
        }
    }

    [System.Serializable]
    public class SushiSetElement
    {
        [SerializeField]
        private int productCount;
        /// <summary>
        /// Flagged obsolete, but still serialized, so existing assets keep the value while elements
        /// are identified by recipeId.
        /// </summary>
        [System.Obsolete]
        [SerializeField]
        private int productId;
        [SerializeField]
        private int recipeId;

        public int ProductCount => productCount;
        [System.Obsolete]
        public int ProductId => productId;
        public int RecipeId => recipeId;
    }
}
