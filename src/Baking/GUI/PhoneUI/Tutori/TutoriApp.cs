/*
 * Tutorial phone app that, after base init, reports each opening to the baking service's
 * smartphone events when that service and its events exist.
 */
using UnityEngine;
using BC;
using BC.GamingPlatforms;
using TMPro;
using LanleTix;

namespace Baking.GUI.PhoneUI.Tutori
{
    public class TutoriApp : MobileApp
    {
        protected override void InitView()
        {
            base.InitView();
            OnOpen += () => Game.Services.GetService<BakingService>()?.SmartphoneEvents?.NotifySmartphoneTutorialApplicationOpened();
        }
    }
}
