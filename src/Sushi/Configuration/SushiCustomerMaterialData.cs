using System;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

namespace Sushi.Configuration
{
    /// <summary>
    /// Material variants that a customer prefab may wear, picked at random each time it comes alive.
    /// </summary>
    [Serializable]
    public class SushiCustomerMaterialData
    {
        [SerializeField]
        private string customerPrefabId;
        [SerializeField]
        private List<AssetBundleAssetReference> availableMaterialVariants = new List<AssetBundleAssetReference>();

        public string CustomerPrefabId => customerPrefabId;
        public IReadOnlyList<AssetBundleAssetReference> AvailableMaterialVariants => availableMaterialVariants;
    }
}
