/*
 * Holds a fixed price entry together with a mutable quantity that defaults to one when none is
 * given.
 */
using static Configuration.PricesConfigurationData;

namespace Shelter
{
    public class CaravanTradeAwaitingItem
    {
        public PriceData PriceData { get; }
        public int Quantity { get; set; }

        public CaravanTradeAwaitingItem(PriceData pd, int quantity = 1)
        {
            PriceData = pd;
            Quantity = quantity;
        }
    }
}
