/*
 * Shows how many distinct products are in the cart and hides itself when the cart is empty. Init
 * must run before SetEnabled, which subscribes to or unsubscribes from the cart's change event.
 */
using TMPro;
using UnityEngine;

namespace Sushi.GUI.Phone
{
   public class GUICartCounter : MonoBehaviour
   {
      [SerializeField]
      private TMP_Text countText;

      private ShopCart cart;

      public void Init(ShopCart cart)
      {
         this.cart = cart;
      }

      public void SetEnabled(bool value)
      {
         if (value)
         {
            cart.ContentsChanged += CartOnContentsChanged;
            // Calls the handler once right after subscribing, so the badge matches the cart at
            // once instead of waiting for the next change.
            CartOnContentsChanged();
         }
         else
         {
            cart.ContentsChanged -= CartOnContentsChanged;
         }
      }

      private void CartOnContentsChanged()
      {
         if (cart.DistinctItemCount == 0)
         {
            gameObject.SetActive(false);
         }
         else
         {
            gameObject.SetActive(true);
            countText.text = cart.DistinctItemCount.ToString();
         }
      }
   }
}
