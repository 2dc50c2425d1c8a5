/*
 * Holds checkout tuning values set in the inspector and read through getters: the star threshold
 * above which tips are paid, the tip per star, the bonus coefficient for a faction's favourite
 * product, and the minimum stars a dish needs for any profit.
 */
using System;
using UnityEngine;

namespace Shelter
{
    [Serializable]
    public class ShelterCheckoutConfigurationData
    {
        public float TipPerDishQualityStar => tipPerDishQualityStar;
        public float FavouriteProductBonusCoefficient => favouriteProductBonusCoefficient;
        public int NonRewardingStars => nonRewardingStars;
        public int MinimumStarsForProfit => minimumStarsForProfit;

        /// <summary>
        /// With the defaults, a five-star dish is two stars above the threshold of 3, so under the
        /// tooltip rule it earns 2 × 10 = 20 in tips; Range keeps the threshold between 0 and 5 in
        /// the inspector.
        /// </summary>
        [Tooltip("Stars above this value will provide TipPerDishQualityStar cash rewards.")]
        [SerializeField]
        [Range(0, 5)]
        private int nonRewardingStars = 3;

        [Tooltip("Cash reward for each star above NonRewardingStars.")]
        [SerializeField]
        private float tipPerDishQualityStar = 10;

        [Tooltip("Dish that matches faction's favourite product will receive profit bonus")] [SerializeField]
        private float favouriteProductBonusCoefficient = .1f;

        [Tooltip("Minimum stars needed for a dish to make a profit at all")] [SerializeField]
        private int minimumStarsForProfit = 2;
    }
}
