/*
 * Gathers a container's contents as baking stats, or as product stats ready for blending, covering
 * solid parts, the fluid or virtual products, and raw dough items. ConvertFlavourToIngredient
 * divides every value of a flavour map by 100.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    public static class ContainerBakingExtensions
    {
        public static List<BakingProductStats> GetConainerContentsBakingStats(this Container container)
        {
            List<BakingProductStats> bakingProducts = new List<BakingProductStats>();
            // A null container is logged as an error and yields an empty list instead of throwing.
            if (container == null)
            {
                Debug.LogError($"Container is null");
                return bakingProducts;
            }

            foreach (ProductPart productPart in container.Parts)
                bakingProducts.AddRange(productPart.stats.GetBakingProductStats());
            
            // Fluid and virtual products are exclusive: with fluid, only the fluid's taken tastes
            // count; without it, the virtual products do.
            if (container.IsAnyFluid)
            {
                ProductPartStats fluidProduct = container.GetFluid();
                bakingProducts.AddRange(fluidProduct.GetTakenTastesBakingStats());
            }
            else
            {
                foreach (ProductPartStats virtualProduct in container.virtualProductPartStats)
                    bakingProducts.AddRange(virtualProduct.GetBakingProductStats());
            }


            // Raw dough counts through its stored ingredients, in addition to the parts above.
            foreach (IRawDough rawDough in container.movables.Where(movable => movable is IRawDough))
                bakingProducts.AddRange(BakingProductStats.GetBakingProductStats(rawDough.DoughIngredients));

            return bakingProducts;
        }

        public static List<ProductPartStats> AquireProductsToBlend(this Container container, bool blendLooseProducts, out List<IMovable> toDestroy)
        {
            List<ProductPartStats> aquiredProductPartsStats = new List<ProductPartStats>();
            toDestroy = new List<IMovable>();
            foreach (IMovable movable in container.movables)
            {
                if (movable is ProductPart productPart)
                {
                    // Loose products are left in the container unless blendLooseProducts is set.
                    // Each part that is taken has its stats cloned and is added to toDestroy.
                    if (blendLooseProducts || productPart.stats.type != ProductType.LooseProduct)
                    {
                        toDestroy.Add(movable);
                        aquiredProductPartsStats.Add(productPart.stats.Clone());
                    }
                }
                else if (movable is IRawDough rawDough)
                {
                    aquiredProductPartsStats.AddRange(rawDough.TransformIngredientsToProductStats());
                    toDestroy.Add(movable);
                }
            }

            // Virtual products are added only when there is no fluid and at least one item was
            // already taken, so a container holding only virtual products yields an empty list.
            if (container.IsAnyFluid)
                aquiredProductPartsStats.Add(container.GetFluid());
            else if (aquiredProductPartsStats.Count > 0)
            {
                foreach (ProductPartStats virtualProduct in container.virtualProductPartStats)
                    aquiredProductPartsStats.Add(virtualProduct);
            }
            
            return aquiredProductPartsStats;
        }

        public static Dictionary<int, float> ConvertFlavourToIngredient(Dictionary<int, float> flavours)
        {
            Dictionary<int, float> ingredients = new Dictionary<int, float>();
            foreach (KeyValuePair<int, float> flavour in flavours)
            {
                // For example, a flavour value of 20 becomes 0.2.
                ingredients.Add(flavour.Key, flavour.Value / 100f);
            }
            return ingredients;
        }
    }
}
