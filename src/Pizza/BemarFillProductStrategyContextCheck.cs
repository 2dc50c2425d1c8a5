/*
 * Condition for filling a bemar from an infinite product. It passes when the pair is not a bemar
 * and an infinite product. Otherwise the source must have quantity left, the bemar must not be
 * full and must stand upright, and CanAddProduct must accept the product as Whole.
 */
using UnityEngine;

using WI;

namespace Pizza 
{
    public class BemarFillProductStrategyContextCheck
    {
        public static bool CheckStrategyContextObjects(ContextObjectData srcObjectData, ContextObjectData dstObjectData)
        {
            BemarBase targetBemar = dstObjectData?.GetComponent<BemarBase>();
            InfiniteProduct infiniteProduct = srcObjectData?.GetComponent<InfiniteProduct>();

            if (targetBemar == null || infiniteProduct == null)
                return true;

            if (targetBemar.BemarContains.IsFull && infiniteProduct != null)
                return false;

            if (infiniteProduct.Quantity <= 0)
                return false;

            if (targetBemar.IsFull)
                return false;

            if (!targetBemar.IsPositionedProperly)
                return false;

            // Checks the product's per-unit stats quantity, not the source's remaining Quantity.
            return targetBemar.BemarContains.CanAddProduct(infiniteProduct.ID, infiniteProduct.stats.quantity, BemarInsidesType.Whole);
        }
    }
}
