/*
 * Product that sits on a spawner, tagged with its plate type; its liquid status and owning spawner
 * spot derive from it, and the spot is looked up through the parent hierarchy on each access.
 */
using UnityEngine;

namespace Baking.ProductSpawner
{
    public class ProductPlate : Product
    {
        [SerializeField]
        private PlateSpawnerType plateType;

        public PlateSpawnerType PlateType => plateType;

        public bool IsLiquidType => PlateType == PlateSpawnerType.LiquidSpawner;

        public ProductSpawnerSpot ParentSpawner => GetComponentInParent<ProductSpawnerSpot>();
    }
}
