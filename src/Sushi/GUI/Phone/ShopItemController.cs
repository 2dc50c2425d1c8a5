/*
 * Backs the shop list's quantity picker with a per-row counter held on the list item, not in the
 * cart. The special action adds that many units to the cart and resets the picker.
 */
namespace Sushi.GUI.Phone
{
   public class ShopItemController : IProductListItemController
   {
      private readonly ShopCart shopCart;

      public ShopItemController(ShopCart shopCart)
      {
         this.shopCart = shopCart;
      }

      public int GetCount<T>(GUIShopListItem<T> caller) where T : ProductListItemData
      {
         return caller.addToCartCount;
      }

      public bool ReduceCount<T>(GUIShopListItem<T> caller) where T : ProductListItemData
      {
         // Keeps the picker at a minimum of 1. Returning false tells the caller that nothing
         // changed.
         if (caller.addToCartCount <= 1)
         {
            return false;
         }

         caller.addToCartCount--;
         return true;
      }

      public bool IncreaseCount<T>(GUIShopListItem<T> caller) where T : ProductListItemData
      {
         caller.addToCartCount++;
         return true;
      }

      public void SpecialAction<T>(GUIShopListItem<T> caller) where T : ProductListItemData
      {
         // A zero count adds nothing. Outside this guard, the count only drops to zero if it is
         // set elsewhere.
         if (caller.addToCartCount == 0)
         {
            return;
         }

         shopCart.AddItems(caller.Data.PriceData, caller.addToCartCount);
         // Resets to 1 instead of 0, so the next press adds a single unit. Because this controller
         // changes the count itself, it refreshes the row's text directly.
         caller.addToCartCount = 1;
         caller.UpdateCountText();
      }
   }
}
