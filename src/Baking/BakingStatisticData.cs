/*
 * Serializable baking totals: whole cakes sold, fractional portions sold, and topping and covering
 * use counts. FetchDataFrom overwrites all four from another instance and throws on null.
 */
using System;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class BakingStatisticData
    {
        public int CakesSold;
        public float PortionSold;
        public int ToppingUse;
        public int CoveringUse;

        public void FetchDataFrom(BakingStatisticData bakingStatisticData)
        {
            CakesSold = bakingStatisticData.CakesSold;
            PortionSold = bakingStatisticData.PortionSold;
            ToppingUse = bakingStatisticData.ToppingUse;
            CoveringUse = bakingStatisticData.CoveringUse;
        }
    }
}
