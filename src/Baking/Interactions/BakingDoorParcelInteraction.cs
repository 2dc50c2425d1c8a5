/*
 * Door parcel interaction for baking mode. It takes parcels from the baking game service's parcel
 * manager. After the base interaction runs, it moves the phone from an order details view back to
 * the CookBay orders view.
 */
using Baking.GUI.PhoneUI;
using Baking.GUI.PhoneUI.CookBay;
using CS.InteractableDoor;
using Parcel;

namespace Baking.Interactions
{
    public class BakingDoorParcelInteraction : DoorParcelInteraction
    {
        private Baking.Parcel.ParcelsManager parcelsManager;

        protected override ParcelsManager ParcelsManager =>
            Game.CurrentBakingGameService.Parcels;

        protected override void PerformInteraction(ParcelData parcel)
        {
            base.PerformInteraction(parcel);

            if (PhoneController.Me != null
                && PhoneController.Me.CurrentApp != null
                && PhoneController.Me.CurrentApp.CurrentView is OrderDetailsView)
            {
                PhoneController.Me.ForceOpenApp<CookBayApp, OrdersView>();
            }    
        }
    }
}
