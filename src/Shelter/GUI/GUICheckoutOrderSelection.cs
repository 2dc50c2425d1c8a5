/*
 * Fills a fixed pool of checkout slots with the current faction's active orders. A slot whose
 * order already has a checkout point is shown occupied by that point's slotted dish and score. Any
 * other slot is shown selectable with the dish, score and point from the checkout context. Unused
 * slots are hidden, and a placeholder appears when no slot is shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shelter.GUI
{
    public class
        GUICheckoutOrderSelection : MonoBehaviour
    {
        [SerializeField] private List<GUICheckoutSelectionElement> elements;
        [SerializeField] private GameObject emptyListPlaceholder;

        public List<GUICheckoutSelectionElement> Elements
        {
            get { return this.elements; }
        }

        public void SetData(GUIShelterCheckout.Context checkoutContext)
        {
            // With no current faction, every slot is hidden and the method returns early, so the
            // placeholder keeps whatever state it already had.
            if (Game.CurrentShelterGameService.FactionsService.CurrentFaction == null)
            {
                foreach (var guiCheckoutSelectionElement in this.Elements)
                {
                    guiCheckoutSelectionElement.SetActive(false);
                }

                return;
            }

            var activeOrders = Game.CurrentShelterGameService.FactionsService.CurrentFaction.Orders
                .Where(x => x.State == FactionOrderState.Active).ToList();
            var hasOrders = false;
            // Only as many orders as there are elements are shown. For example, with 5 active
            // orders and 3 elements, orders 0 to 2 are shown and orders 3 and 4 are not.
            for (int i = 0; i < Elements.Count; i++)
            {
                if (i >= activeOrders.Count)
                {
                    Elements[i].SetActive(false);
                    continue;
                }

                // A non-null result is treated as a point that already holds the dish for this
                // order, so its slotted dish is assumed to be present.
                var spawnPoint = Game.CurrentShelterGameService.CheckoutService.FindCheckoutPoint(activeOrders[i]);
                if (spawnPoint != null)
                {
                    this.Elements[i].SetOccupied(activeOrders[i], spawnPoint.CurrentlySlottedDish.DishContainer,
                        spawnPoint.CurrentlySlottedDish.Score, spawnPoint);
                }
                else
                {
                    this.Elements[i].SetSelectable(activeOrders[i], checkoutContext.dishContainer,
                        checkoutContext.dishScore, checkoutContext.checkoutPoint);
                }

                this.Elements[i].SetActive(true);
                hasOrders = true;
            }

            // The placeholder appears only when no order got a slot, either because there are no
            // active orders or because there are no elements.
            emptyListPlaceholder.SetActive(!hasOrders);
        }
    }
}
