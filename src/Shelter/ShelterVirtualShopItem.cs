/*
 * Base for shelter shop entries: subclasses supply newness and a settable quantity, and may opt
 * out of selling, quantities or availability.
 */
namespace Shelter
{
    public abstract class ShelterVirtualShopItem : ShopVirtualItem
    {
        public abstract bool IsNew { get; }

        public virtual bool CanBeSold => true;

        public virtual bool IsQuantifiable => true;

        public virtual bool IsAvailable => true;

        public abstract int Quantity { get; set; }
    }
}
