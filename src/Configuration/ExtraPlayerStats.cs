/*
 * Serializable plain class, not an asset, grouping starting money, first-day bake points and two
 * gain multipliers, all inspector-set with no defaults, so unset multipliers read as 0.
 */
using System;

using UnityEngine;

namespace Configuration
{
    [Serializable]
    public class ExtraPlayerStats
    {
        [SerializeField]
        private int startingPlayerMoney;
        [SerializeField]
        private int firstDayBakePoints;
        [SerializeField]
        private float bakePointsGainMultiplier;
        [SerializeField]
        private float bakeBucksGainMultiplier;

        public int StartingPlayerMoney => startingPlayerMoney;
        public int FirstDayBakePoints => firstDayBakePoints;
        public float BakePointsGainMultiplier => bakePointsGainMultiplier;
        public float BakeBucksGainMultiplier => bakeBucksGainMultiplier;
    }
}
