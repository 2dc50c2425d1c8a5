using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    /// <summary>
    /// One set of products. If a baking contains the set, then the product gets spawned
    /// </summary>
    [System.Serializable]
    public class SemiProcessedProductDefinition
    {
        [SerializeField]
        List<SemiProcessedProductIngredientGroup> products = new List<SemiProcessedProductIngredientGroup>();

        [SerializeField]
        private int productID;

        public int SemiProcessedProductID { get { return productID; } }

        public bool ProductsAreValid( List<BakingProductStats> productStats )
        {
            // IDs are deduplicated before checking, but volumes are still summed over every entry.
            IEnumerable<int> inputProductIds = productStats.Select( product => product.ProductID ).Distinct();
            if ( !ProductsIDsAreValid( inputProductIds ) )
                return false;

            float totalVolume = productStats.Sum( product => product.Volume );
            foreach ( SemiProcessedProductIngredientGroup group in products )
            {
                List<int> containedIds = group.GetCorrespondingProducts( inputProductIds );
                float groupVolume = CalculateContainedWeighVolumeSum( productStats, containedIds );
                // Each group's share is its volume over the total volume, e.g. 3 out of 10 gives
                // 0.3, checked against the group's minimum.
                if ( !group.MinimalValueMet( groupVolume / totalVolume ) )
                    return false;
            }

            return true; // If none of the groups were invalid then we are good
        }

        private float CalculateContainedWeighVolumeSum( List<BakingProductStats> productStats, List<int> containedIds )
        {
            float vol = 0;
            foreach ( BakingProductStats stats in productStats )
            {
                if ( containedIds.Contains( stats.ProductID ) )
                    vol += stats.Volume;
            }

            return vol;
        }

        private bool ProductsIDsAreValid( IEnumerable<int> inputIds )
        {
            // This is a quick exit: there must be at least one distinct ID per group, although one
            // ID may satisfy several groups.
            if ( inputIds.Count() < products.Count ) //if not enough ids, exit
                return false;

            foreach ( SemiProcessedProductIngredientGroup group in products )
            {
                bool found = false;
                foreach ( int id in group.productsIds )
                {
                    if ( inputIds.Contains( id ) )
                    {
                        found = true;
                        break;
                    }
                }
                if ( !found )
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// An ingredient set of products for the cake.
    /// Eg might hold all cheeces numbers
    /// If at least one of the products is included it means the set is fullfilled
    /// products in the same set are substitities form each other
    /// 
    /// Some amount of already existing substitutables can be set as neccessary by product Group
    /// For example you want 0.17 of cheeses, 0.03 sause 0.15 friuts 0.10 dough
    /// </summary>
    [System.Serializable]
    public class SemiProcessedProductIngredientGroup
    {
        [SerializeField]
        public List<int> productsIds = new List<int>();

        /// <summary>
        /// The minimum is a fraction of the total volume, inclusive.
        /// </summary>
        [SerializeField, Range( 0, 1 )]
        public float productMinimalPercentage;

        public List<int> GetCorrespondingProducts( IEnumerable<int> inputProducts )
        {
            List<int> containedIds = new List<int>();
            foreach ( int id in inputProducts )
                if ( productsIds.Contains( id ) )
                    containedIds.Add( id );

            return containedIds;
        }

        public bool MinimalValueMet( float value )
        {
            return value >= productMinimalPercentage;
        }
    }
}
