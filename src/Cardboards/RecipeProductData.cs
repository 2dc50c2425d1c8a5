/*
 * Pairs a product group with the quantity a recipe uses of it, and supplies comparison methods for
 * List.Sort.
 */
using UnityEngine;

namespace Cardboards
{
    public class RecipeProductData
    {
        public int ProductID => Product.id;

        public ProductGroup Product { get; private set; }

        public float Quantity { get; private set; }

        public RecipeProductData(ProductGroup product, float quantity)
        {
            Product = product;
            Quantity = quantity;
        }

        /// <summary>
        /// Orders by quantity, smallest first, after CompareNull has placed nulls before non-null
        /// entries.
        /// </summary>
        public static int AscendingComparer(RecipeProductData first, RecipeProductData second)
        {
            if (CompareNull(first, second, out var result))
                return result;

            return first.Quantity.CompareTo(second.Quantity);
        }

        public static int DescendingComparer(RecipeProductData first, RecipeProductData second)
        {
            if (CompareNull(first, second, out var result))
                return result;

            // Swapping the operands sorts the largest first, but CompareNull is applied unchanged,
            // so nulls still lead: 5, null, 20 sort as null, 20, 5.
            return second.Quantity.CompareTo(first.Quantity);
        }

        /// <summary>
        /// Returns true with a final result when either side is null; returns false when both are
        /// set, so the caller compares quantities.
        /// </summary>
        private static bool CompareNull(RecipeProductData first, RecipeProductData second, out int result)
        {
            if (first == null && second != null)
            {
                result = -1;
            }
            else if (first != null && second == null)
            {
                result = 1;
            }
            else if(first == null && second == null)
            {
                result = 0;
            }
            else
            {
                result = 0;
                return false;
            }

            return true;
        }
    }
}
