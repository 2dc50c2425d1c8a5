/*
 * Serializable day settings: start and end hours plus a list of per-tier day lengths.
 */
using System;
using System.Collections.Generic;

namespace Configuration
{
    [Serializable]
    public class BakingTimeManagerData
    {
        public float StartDayHour;
        public float EndDayHour;

        public List<BakingTimeManagerLengthData> bakingTimeManagerLengthDatas = new List<BakingTimeManagerLengthData>();
    }
}
