/*
 * Lets the player hand in a carried cake at the door for the current special order. The
 * interaction is valid only while a checkout special order exists and the active movable is a
 * Cake. A left click checks the cake out, releases it through ActionsManager.Throw and destroys
 * its game object.
 */
using CS.InteractableDoor;

namespace Baking.Interactions
{
    public class BakingDoorSpecialOrderInteraction : DoorInteraction
    {
        public override bool IsValidForInteraction() => Game.Services.GetService<BakingService>().SpecialOrders.CurrentCheckoutSpecialOrderRead != null
        &&  Player.Me.ActiveMovable is Cake;
        
        public override void ShowHint() => Game.Input.LeftClick.GetButton(true, "DLC_CC_specOrder_send");

        public override void OnLeftClick()
        {
            Cake activeCake = Player.Me.ActiveMovable as Cake;
            if (activeCake != null && Game.Services.GetService<BakingService>().SpecialOrders.CurrentCheckoutSpecialOrderRead != null)
            {
                Game.Services.GetService<BakingService>().SpecialOrders.CheckoutCurrentSpecialOrder(activeCake);
                ActionsManager.Me.Throw(activeCake);
                Destroy(activeCake.gameObject);
            }
        }
    }
}
