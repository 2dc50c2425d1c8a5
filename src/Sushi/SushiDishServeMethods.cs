/*
 * Hands the dish in a checkout slot to the game's dish-serve service, either as a regular dish
 * chosen by a preferred ingredient or against a specific order. The slot is cleared only when the
 * service accepts the dish. Only spawn points with a locked dish and a main plate are considered.
 * For regular dishes, a plate matches when any of its parts or attached products is the preferred
 * ingredient or has it as its base product.
 */
using System.Collections.Generic;
using System.Linq;
using LanleTix;

namespace Sushi
{
    public static class SushiDishServeMethods
    {
        public static bool TryServeRegularDish(int preferredIngredientId, SushiCheckoutSlot sushiCheckoutSlot, out RegularDishServeResult result)
        {
            // When several plates qualify, one matching spawn point is picked at random.
            var matchingSpawnPoint = GetSpawnPointsContainingIngredientOrVariant(preferredIngredientId, sushiCheckoutSlot)
                .RandomElement();

            // Null means no spawn point was picked, so nothing is served and the slot is left
            // untouched.
            if (matchingSpawnPoint == null)
            {
                result = null;
                return false;
            }

            var mainPlate = matchingSpawnPoint.GetMainPlate();
            
            if (Game.CurrentSushiGameService.DishServe.TryServeRegularDish(preferredIngredientId, mainPlate,
                out result))
            {
                sushiCheckoutSlot.Clear();
                return true;
            }
            result = null;
            return false;
        }
        
        public static bool TryServeOrderDish(int orderUniqueId, SushiCheckoutSlot sushiCheckoutSlot, out OrderDishServeResult result)
        {
            foreach (var spawnPoint in sushiCheckoutSlot.SlotSpawnPoints)
            {
                // Only the first locked spawn point with a plate is tried. Its outcome decides the
                // result, and later spawn points are never attempted.
                if (spawnPoint.IsDishLocked)
                {
                    var mainPlate = spawnPoint.GetMainPlate();
                    if (mainPlate == null)
                        continue;
                    if (Game.CurrentSushiGameService.DishServe.TryServeOrderDish(orderUniqueId, mainPlate, out result))
                    {
                        sushiCheckoutSlot.Clear();
                        return true;
                    }
                    // On failure, result keeps whatever the service wrote to it.
                    return false;
                }
            }
            
            result = null;
            return false;
        }
        
        private static List<SushiCheckoutSpawnPoint> GetSpawnPointsContainingIngredientOrVariant(int preferredIngredientId, SushiCheckoutSlot sushiCheckoutSlot)
        {
            var matchingSpawnPoints = new List<SushiCheckoutSpawnPoint>();
            // One buffer is reused for every spawn point and cleared before each fill, so no list
            // is allocated per plate.
            var containerProductsIdsBuffer = new List<int>();
            
            foreach (var spawnPoint in sushiCheckoutSlot.SlotSpawnPoints)
            {
                var mainPlate = spawnPoint.GetMainPlate();
                
                if (!spawnPoint.IsDishLocked || mainPlate == null)
                {
                    continue;
                }
                
                containerProductsIdsBuffer.Clear();
                GetIngredientsFromContainer(mainPlate, containerProductsIdsBuffer);
                
                foreach(int productId in containerProductsIdsBuffer)
                {
                    if (productId == preferredIngredientId)
                    {
                        matchingSpawnPoints.Add(spawnPoint);
                        // The break keeps a spawn point from being added more than once when
                        // several of its products match.
                        break;
                    }
                    // Variant match: a product whose base product is the preferred ingredient also
                    // counts.
                    if (ProductGroupHelpers.TryGetBaseProduct(productId, out var baseProductId)
                        && baseProductId == preferredIngredientId)
                    {
                        matchingSpawnPoints.Add(spawnPoint);
                        break;
                    }
                }
            }
            
            return matchingSpawnPoints;
        }

        private static void GetIngredientsFromContainer(Container container, List<int> outList)
        {
            foreach (ProductPart part in container.parts)
            {
                outList.Add(part.ID);
                if (part is SushiProductPart sushiProductPart)
                {
                    // Products attached to a sushi part are included as well, so nested
                    // ingredients can match too.
                    outList.AddRange(sushiProductPart.AttachedProducts.Select(x => x.ProductPartStats.productID));
                }
            }
        }
    }
}
