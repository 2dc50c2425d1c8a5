/*
 * Nigiri settings filled from SushiNigiriConfigurationNode by default, plus two lookups that scan
 * AttachableMeshMappings for a part id. Both lookups return data from the first mapping whose
 * ProductPartId matches, so a part id listed twice only ever yields its first mapping.
 */
using AssetBundles;

using System.Collections.Generic;

using UnityEngine;

namespace Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiNigiriConfigurationNode))]
    public class SushiNigiriConfiguration
    {
        /// <summary>
        /// Starts as an empty list rather than null, so the scans below can always iterate it.
        /// </summary>
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        public List<SushiNigiriConfigurationNode.AttachableMeshMapping> AttachableMeshMappings { get; private set; } = new List<SushiNigiriConfigurationNode.AttachableMeshMapping>();

        [PropertyInitialize]
        public float WasabiGramsPerOneNigiriDecoration { get; private set; }

        [PropertyInitialize]
        public Vector2 ProperShapeRange { get; private set; }

        [PropertyInitialize]
        public List<int> OtherProductsPlaceableOnNigiri { get; private set; }

        /// <summary>
        /// Sets index to -1 and returns false when no mapping has this part id.
        /// </summary>
        public bool TryGetNigiriMeshArrayIndexForPartId(int partId, out int index)
        {
            foreach (var mapping in AttachableMeshMappings)
            {
                if(mapping.ProductPartId == partId)
                {
                    index = mapping.NigiriArrayIndex;
                    return true;
                }
            }

            index = -1;
            return false;
        }

        /// <summary>
        /// Sets materials to null and returns false when no mapping has this part id.
        /// </summary>
        public bool TryGetNigiriMaterialsForPartId(int partId, out List<AssetBundleAssetReference> materials)
        {
            foreach (var mapping in AttachableMeshMappings)
            {
                if(mapping.ProductPartId == partId)
                {
                    materials = mapping.Materials;
                    return true;
                }
            }

            materials = null;
            return false;
        }
    }
}
