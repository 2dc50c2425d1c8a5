/*
 * Supplies prices for price data and raises PricesChanged when they change.
 */
using System;
using Configuration;

namespace Sushi.GUI.Phone {
    
    public interface IShopPricesProvider {
        event Action PricesChanged;
        int GetPrice(PricesConfigurationData.PriceData priceData);
    }
}
