using System.Collections.Generic;
using System.Linq;

namespace Baking
{
    public static class SemiProcessedProductsExtensions
    {
        /// <summary>
        /// Handles the physicall aspect of spawning the product
        /// </summary>
        public static void HandleSemiProcessedProductCreation( this Container container, List<BakingProductStats> bakingStats )
        {
            // Calculate stat data based on baking contents
            ProductPartStats stats = CreateSemiProcessedProductStats( bakingStats );
            if ( stats == null )
                return;

            /// There are product-type specific methods, use them
            if ( stats.type == ProductType.Liquid )
                container.AddFluidToContainer( stats, stats.quantity, stats.temperature );
            else if ( stats.type == ProductType.Spice )
                container.AddVirtualProductToContainer( stats, stats.quantity );
            else // Incase the product is more than a generic solid - spawn it
                LanleTix.TemporalSingleton<ProductsManager>.Me.CreateProduct( stats.productID, container.MainSpawnPoint, false );
        }

        public static ProductPartStats CreateSemiProcessedProductStats( List<BakingProductStats> bakingStats )
        {
            // Find the corresponding product in the product manager
            ProductGroup productCandidate = Game.Configurations.Common.Products.AllProducts.FirstOrDefault( group => group.id == Game.Configurations.Baking.SemiProcessedProducts.IsSemiProcessedProduct( bakingStats ) );

            // Clone stats
            if ( productCandidate != null )
                return productCandidate.stats.CloneToPartStats( productCandidate.id, productCandidate.type, bakingStats.Sum( stat => stat.Weight ) );

            // Callers must handle null; HandleSemiProcessedProductCreation spawns nothing in that
            // case.
            return null;
        }
    }
}
