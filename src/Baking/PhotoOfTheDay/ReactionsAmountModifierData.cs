/*
 * One modifier range for the base reaction total. When a base lies strictly between MinRangeValue
 * and MaxRangeValue, a random amount from MinRandomValue up to but not including MaxRandomValue is
 * added.
 */
using System;
using UnityEngine;

namespace Baking.PhotoOfTheDay
{
    [Serializable]
    public class ReactionsAmountModifierData
    {
        [SerializeField]
        private int minRangeValue;
        public int MinRangeValue
        {
            get { return minRangeValue; }
            set { minRangeValue = value; }
        }

        [SerializeField]
        private int maxRangeValue;
        public int MaxRangeValue
        {
            get { return maxRangeValue; }
            set { maxRangeValue = value; }
        }

        [SerializeField]
        private int minRandomValue;
        public int MinRandomValue
        {
            get { return minRandomValue; }
            set { minRandomValue = value; }
        }

        /// <summary>
        /// Exclusive upper bound of the draw; setting it equal to MinRandomValue makes the added
        /// amount always that value.
        /// </summary>
        [SerializeField]
        private int maxRandomValue;
        public int MaxRandomValue
        {
            get { return maxRandomValue; }
            set { maxRandomValue = value; }
        }
    }
}
