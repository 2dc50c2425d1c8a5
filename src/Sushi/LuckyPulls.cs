/*
 * A BasicPerk that exposes one inspector-set float, the guaranteed prize required coins percentage
 * decrease, as a read-only property.
 */
using UnityEngine;

namespace Sushi
{
    public class LuckyPulls : BasicPerk
    {
        public float GuaranteedPrizeRequiredCoinsPercentageDecrease => guaranteedPrizeRequiredCoinsPercentageDecrease;

        [SerializeField] private float guaranteedPrizeRequiredCoinsPercentageDecrease;
    }
}
