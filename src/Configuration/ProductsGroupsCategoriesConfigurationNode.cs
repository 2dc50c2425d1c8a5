/*
 * Stores product categories and a content id on a configuration asset. GetCategories returns the
 * result of the LanleTix GetCopy extension instead of the field itself. The field starts as an
 * empty list for new assets.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Configuration
{
    [CreateAssetMenu(fileName = "ProductsCategoriesConfigurationNode", menuName = "Configuration/Products Categories Configuration Node")]
    public class ProductsGroupsCategoriesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<ProductsCategory> productsCategories = new List<ProductsCategory>();

        [SerializeField]
        private string contentID = null;

        public string ContentID => contentID;

        public List<ProductsCategory> GetCategories()
        {
            return productsCategories.GetCopy();
        }
    }
}
