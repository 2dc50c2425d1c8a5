/*
 * Pairs a ranking tier with a day length; default 2700 seconds.
 */
using System;

namespace Configuration
{
    [Serializable]
    public class BakingTimeManagerLengthData
    {
        public BakeryRankingTier   bakeryRankingTier;
        public int dayTimeInSeconds  = 45 * 60;
    }
}
