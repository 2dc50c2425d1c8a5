/*
 * Sets up the shop phone app: on view initialization it creates one price provider and one cart
 * and passes both to every view that implements the shop view interface, so those views share the
 * same cart. It also announces openings, clears back-button overrides on close, and unhooks the
 * provider's perk events on destroy.
 */
using Baking.GUI.PhoneUI;
using System;
using Configuration;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Sushi.GUI.Phone
{
    public class SushiShopApp : SushiMobileApp
    {
        public event Action ViewOpened;

        ShopPricesProvider pricesProvider;
        ShopCart cart;

        protected override void InitView()
        {
            base.InitView();

            pricesProvider = new ShopPricesProvider();
            pricesProvider.Init();
            cart = new ShopCart(pricesProvider);

            foreach (var v in AllViews)
            {
                if (v is IShopAppView itemTooltipProvider)
                {
                    itemTooltipProvider.InitShopView(cart, pricesProvider);
                }
            }
        }

        protected override void OnOpenApp()
        {
            base.OnOpenApp();
            ViewOpened?.Invoke();
        }

        protected override void OnCloseApp()
        {
            base.OnCloseApp();

            foreach (var v in AllViews)
            {
                v.CustomActionOnBack = null;
            }
        }

        protected virtual void OnDestroy()
        {
            pricesProvider?.Deinit();
        }
    }
}
