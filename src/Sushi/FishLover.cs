/*
 * A BasicPerk that exposes one inspector-set float, the price percentage discount.
 */
using UnityEngine;

namespace Sushi
{
    public class FishLover : BasicPerk
    {
        public float PricePercentageDiscount => pricePercentageDiscount;

        [SerializeField] private float pricePercentageDiscount;
    }
}
