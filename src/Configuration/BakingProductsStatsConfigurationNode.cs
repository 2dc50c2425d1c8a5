/*
 * Configuration asset with product stats, product stat flags and product groups that get custom
 * colours, each exposed as the live serialized list; only the flags list starts non-null before
 * deserialization.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Baking;


namespace Configuration
{
    [CreateAssetMenu(fileName = "BakingProductsStatsNode", menuName = "Configuration/Baking/Products Stats Node")]
    public class BakingProductsStatsConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private List<BakingProductStats> bakingProductsStatsCollection;

        [SerializeField]
        private List<BakingProductStatsFlags> bakingProductsFlagsCollection = new List<BakingProductStatsFlags>();

        [SerializeField]
        private List<BakingProductGroupCustomColour> productGroupsWithCustomColours;

        public List<BakingProductStats> BakingProductsStatsCollection => bakingProductsStatsCollection;

        public List<BakingProductStatsFlags> BakingProductsFlagsCollection => bakingProductsFlagsCollection;

        public List<BakingProductGroupCustomColour> ProductGroupsWithCustomColours => productGroupsWithCustomColours;

        /// <summary>
        /// Serializable struct pairing a product group ID with a colour; as a value type, an entry
        /// read from the list is a copy, so setting its fields leaves the stored entry unchanged.
        /// </summary>
        [Serializable]
        public struct BakingProductGroupCustomColour
        {
            public int ProductGroupID;
            public Color CustomColour;
        }

    }
}
