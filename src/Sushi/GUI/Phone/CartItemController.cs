/*
 * Connects shop list items to the cart itself, so that each list row shows and changes the
 * quantity stored in the cart entry for its price data. The special action removes that product's
 * entry from the cart entirely.
 */
using UnityEngine;

namespace Sushi.GUI.Phone
{
   public class CartItemController : IProductListItemController
   {
      private readonly ShopCart cart;

      public CartItemController(ShopCart cart)
      {
         this.cart = cart;
      }

      public int GetCount<T>(GUIShopListItem<T> caller) where T : ProductListItemData
      {
         // A product with no cart entry reports zero rather than failing.
         if (cart.TryFindEntry(caller.Data.PriceData, out var entry))
         {
            return entry.count;
         }

         return 0;
      }

      public bool ReduceCount<T>(GUIShopListItem<T> caller) where T : ProductListItemData
      {
         // The call's result is not checked, so the row always reports the change as accepted.
         cart.RemoveItems(caller.Data.PriceData, 1, 1);
         return true;
      }

      public bool IncreaseCount<T>(GUIShopListItem<T> caller) where T : ProductListItemData
      {
         cart.AddItems(caller.Data.PriceData, 1);
         return true;
      }

      public void SpecialAction<T>(GUIShopListItem<T> caller) where T : ProductListItemData
      {
         cart.ClearItems(caller.Data.PriceData);
      }
   }
}
