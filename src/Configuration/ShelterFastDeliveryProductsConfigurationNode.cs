/*
 * Editor asset listing products for fast delivery, each cell pairing an asset bundle type with a
 * product id. The property returns the serialized list itself, so callers can change it.
 */
namespace Configuration
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Shelter fast delivery products configuration node class. (For holding fast delivery products configuration data).
    /// </summary>
    [CreateAssetMenu(fileName = "ShelterFastDeliveryProductsConfigurationNode", menuName = "Configuration/Shelter/Fast Delivery Products Configuration Node")]
    public class ShelterFastDeliveryProductsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField] private List<CustomProductsDataCell> customProductsDataCells;

        public List<CustomProductsDataCell> CustomProductsDataCells => this.customProductsDataCells;

        [Serializable]
        public class CustomProductsDataCell
        {
            [SerializeField] private AssetBundleType bundleType;
            [SerializeField] private int id;

            public AssetBundleType BundleType => this.bundleType;
            public int Id => this.id;
        }
    }
}
