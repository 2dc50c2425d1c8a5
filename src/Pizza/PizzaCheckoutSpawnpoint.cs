/*
 * A checkout-window spawn point that accepts a movable only when no checkout is running, at least
 * one current order exists (if a PizzaService is present), and, for a plate, a pizza sits
 * somewhere inside it. Registering a plate reports it to the owning window.
 */
using System.Linq;
using UnityEngine;

namespace Pizza
{
    public class PizzaCheckoutSpawnpoint : SpawnPoint
    {
        [SerializeField]
        private PizzaCheckoutWindow owner;

        public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound=true, bool fromSave = false)
        {
            base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);

            // Runs after base registration, so the plate is already on this point when checkout
            // begins.
            if (toRegister is PizzaPlate)
                owner.ReportPizzaPlateOnCheckout(toRegister as PizzaPlate);

        }

        protected override bool CheckMove(IMovable movable)
        {
            if (owner.IsInCheckoutProcess)
                return false;

            if (Game.Services.TryGetService<PizzaService>(out var pizzaService))
            {
                if ((pizzaService.OrdersManager?.CurrentOrders?.Count ?? 0) <= 0)
                    return false;
            }
            
            if(movable is PizzaPlate plate)
            {
                if (!plate.MovablesRecursive.Any(mov => mov is PizzaBase))
                    return false;
            }

            return true;
        }
    }
}
