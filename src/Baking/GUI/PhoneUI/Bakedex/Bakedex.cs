/*
 * Phone app whose view, once initialized, reports every open to the baking service's smartphone
 * events, skipping silently when either is absent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.Bakedex
{
    public class Bakedex : MobileApp
    {
        protected override void InitView()
        {
            base.InitView();

            OnOpen += () => Game.Services.GetService<BakingService>()?.SmartphoneEvents?.NotifySmartphoneRecipesApplicationOpened();
        }
    }
}
