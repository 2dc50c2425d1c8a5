/*
 * Asset for nigiri settings. It maps product part IDs to slots in the nigiri prefab's attachable
 * mesh config array, each slot with a list of material references. It also holds the grams of
 * wasabi used per decoration, a two-component shape range, and the IDs of other products that may
 * be placed on a nigiri.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiNigiriConfigurationNode", menuName = "Configuration/Sushi/Sushi Nigiri Configuration Node")]
    public class SushiNigiriConfigurationNode : ScriptableObjectConfigurationNode
    {
        [Serializable]
        public class AttachableMeshMapping
        {
            [SerializeField] private int productPartId;
            /// <summary>
            /// Used as an array index into the prefab's configs, so it must lie within that array's
            /// bounds. Nothing here checks this.
            /// </summary>
            [SerializeField] private int nigiriArrayIndex;
            /// <summary>
            /// Material references are stored as asset bundle references, not as loaded materials.
            /// </summary>
            [SerializeField] private List<AssetBundleAssetReference> materials;

            public int ProductPartId => productPartId;
            public int NigiriArrayIndex => nigiriArrayIndex;
            public List<AssetBundleAssetReference> Materials => materials;
        }

        [Tooltip("Map product part id to the index in the array of Attachable Mesh Configs in nigiri prefab")]
        [SerializeField] List<AttachableMeshMapping> attachableMeshMappings;
        [SerializeField] float wasabiGramsPerOneNigiriDecoration;
        /// <summary>
        /// Stored as a Vector2. This class puts no ordering rule on its x and y.
        /// </summary>
        [SerializeField] Vector2 properShapeRange;
        /// <summary>
        /// Plain product IDs, with no duplicate or range check here.
        /// </summary>
        [SerializeField] List<int> otherProductsPlaceableOnNigiri;

        public List<AttachableMeshMapping> AttachableMeshMappings => attachableMeshMappings;
        public float WasabiGramsPerOneNigiriDecoration => wasabiGramsPerOneNigiriDecoration;
        public Vector2 ProperShapeRange => properShapeRange;
        public List<int> OtherProductsPlaceableOnNigiri => otherProductsPlaceableOnNigiri;
    }
}
