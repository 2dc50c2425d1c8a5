/*
 * Analytics event that reports which DLC was bought, as one key-value pair naming the DLC.
 */
using BC.GamingPlatforms;
using FENRATRA.Analytics;
using System.Collections.Generic;

namespace CS.Analytics.Events
{
    public class DLCPurchasedAfterBuyButton : FENRATRA.Analytics.IAnalyticsEvent
    {
        private const string DLC_Purchased_KEY = "dlc_bought_during_game";

        private string DLC_Name;

        public DLCPurchasedAfterBuyButton(string dlcName)
        {
            DLC_Name = dlcName;
        }

        /// <summary>
        /// Each call builds a new one-entry dictionary from the name passed to the constructor.
        /// </summary>
        public Dictionary<string, object> ConvertData()
        {


            return new Dictionary<string, object>()
            {
                {DLC_Purchased_KEY, DLC_Name}
            };
        }
    }
}
