/*
 * A shop row for ordinary products, using the shared row behavior unchanged.
 */
using Sushi.Configuration;

namespace Sushi.GUI.Phone
{
    public class GUIProductListItem : GUIShopListItem<ProductListItemData>
    {
    }
}
