/*
 * Plays the purchasing tutorial when the shop app opens on the phone or the kitchen door is
 * clicked, whichever happens first. Both handlers are removed together in Unregister.
 */
using Baking.GUI.PhoneUI;
using CS.InteractableDoor;
using UnityEngine;
using SushiPhone = Sushi.GUI.Phone;

namespace Sushi {
    [CreateAssetMenu(
        fileName = FILE_BASE_PATH + nameof(TriggerableEventPurchasing),
        menuName = MENU_BASE_PATH + nameof(TriggerableEventPurchasing)
    )]
    public class TriggerableEventPurchasing : TriggerableEventBase {
        public override void Register() {
            // The phone controller and the door controller must exist when Register runs, because
            // both are fetched directly here.
            PhoneController.Me.GetApp<SushiPhone.SushiShopApp>().
                     OnOpen += OnEventRaised;
                Game.KitchenServices.ObjectContainer.GetObject<
                    InteractableDoorController>().DoorClicked += OnEventRaised;
        }

        public override void Unregister() {
            PhoneController.Me.GetApp<SushiPhone.SushiShopApp>().
                     OnOpen -= OnEventRaised;
                Game.KitchenServices.ObjectContainer.GetObject<
                    InteractableDoorController>().DoorClicked -= OnEventRaised;
        }
    }
}
