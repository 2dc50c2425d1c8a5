/*
 * Event hub for product spawner spots. Hovering, clicking, and changes to a spot's product or
 * product count each raise their own event carrying the spot, and listeners read what they need
 * from it.
 */
using Baking.ProductSpawner;
using System;

namespace Baking.GameplayFlow
{
    public class BakingProductSpawnerSpotEvents
    {
        public event Action<ProductSpawnerSpot> ProductSpawnerSpotHovered;
        public event Action<ProductSpawnerSpot> ProductSpawnerSpotProductChanged;
        public event Action<ProductSpawnerSpot> ProductSpawnerSpotProductCountChanged;
        public event Action<ProductSpawnerSpot> ProductSpawnerSpotClicked;

        /// <summary>
        /// With no subscribers, the ?.Invoke call does nothing; otherwise handlers run at once on
        /// the caller.
        /// </summary>
        public void NotifyProductSpawnerSpotHovered(ProductSpawnerSpot productSpawnerSpot)
        {
            ProductSpawnerSpotHovered?.Invoke(productSpawnerSpot);
        }

        public void NotifyProductSpawnerSpotProductChanged(ProductSpawnerSpot productSpawnerSpot)
        {
            ProductSpawnerSpotProductChanged?.Invoke(productSpawnerSpot);
        }

        public void NotifyProductSpawnerSpotProductCountChanged(ProductSpawnerSpot productSpawnerSpot)
        {
            ProductSpawnerSpotProductCountChanged?.Invoke(productSpawnerSpot);
        }

        public void NotifyProductSpawnerSpotClicked(ProductSpawnerSpot productSpawnerSpot)
        {
            ProductSpawnerSpotClicked?.Invoke(productSpawnerSpot);
        }
    }
}
