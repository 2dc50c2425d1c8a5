/*
 * Sets up the social phone app: in baking sandbox mode it drops the ranking view from the app's
 * views, and it reports each opening to the baking service's smartphone events.
 */
using UnityEngine;
using LanleTix;

namespace Baking.GUI.PhoneUI.Sweetgram
{
    public class SweetgramApp : MobileApp
    {
        protected override void InitView()
        {
            base.InitView();
            if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.BakingSandbox))
            {
                MobileAppView sweetgramRanking = AllViews.Find(value => value is SweetgramRankingView);
                AllViews.Remove(sweetgramRanking);
            }

            // The null-conditional chain skips the notification when the baking service or its
            // smartphone events are not available.
            OnOpen += () => Game.Services.GetService<BakingService>()?.SmartphoneEvents?.NotifySmartphoneSocialApplicationOpened();
        }
    }
}
