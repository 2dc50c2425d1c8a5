/*
 * Analytics event that records a DLC id for a main-menu game-mode buy action. It also has a static
 * coroutine that watches whether that DLC is bought afterward. CheckBuy checks the platform
 * purchase state once per frame for up to DLC_BUY_TIMER seconds. On the first frame the DLC
 * reports as owned, it sends a DLCPurchasedAfterBuyButton event and stops.
 */
using BC.GamingPlatforms;
using FENRATRA.Analytics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CS.Analytics.Events
{
    public class MainMenuGameModeBuyTrackAnalyticEvent : FENRATRA.Analytics.IAnalyticsEvent
    {
        public MainMenuGameModeBuyTrackAnalyticEvent(string dlcID)
        {
            DLC_ID = dlcID;
        }

        private const string MAINMENU_EVENTDATAKEY_GAMEMODE_BUY_TRACK = "GameModeBuyTrack";
        /// <summary>
        /// Counted down with unscaled delta time, so the 4200 seconds (70 minutes) are real time,
        /// unaffected by Time.timeScale.
        /// </summary>
        private const float DLC_BUY_TIMER = 4200f;

        private string DLC_ID;

        /// <summary>
        /// Convert data to Dictionary
        /// </summary>
        /// <returns>Dictionary created from event data</returns>
        public Dictionary<string, object> ConvertData()
        {
            return new Dictionary<string, object>()
            {
                { MAINMENU_EVENTDATAKEY_GAMEMODE_BUY_TRACK, DLC_ID }
            };
        }

        public static IEnumerator CheckBuy(string dlcName)
        {
            var timer = DLC_BUY_TIMER;

            while (timer > 0)
            {
                timer -= Time.unscaledDeltaTime;
                yield return null;

                // Both the call result and the out flag must be true; a failed query just waits
                // for the next frame.
                if (GamingPlatformManager.InAppPurchases.IsDlcPurchased(dlcName, out var purchased) && purchased)
                {
                    timer = 0;
                    AnalyticsWrapper.Instance.SendEvent(new DLCPurchasedAfterBuyButton(dlcName));
                    break;
                }
            }
        }
    }
}
