/*
 * A shop view is set up with a cart and a prices provider.
 */
namespace Sushi.GUI.Phone {
    public interface IShopAppView {
        void InitShopView(ShopCart cart, IShopPricesProvider pricesProvider);
    }
}
