/*
 * Plays its tutorial video the first time the rolling mat is clicked. Register subscribes the
 * handler and Unregister removes the same handler.
 */
using UnityEngine;

namespace Sushi {
    [CreateAssetMenu(
        fileName = FILE_BASE_PATH + nameof(TriggerableEventMakingMaki),
        menuName = MENU_BASE_PATH + nameof(TriggerableEventMakingMaki))]
    public class TriggerableEventMakingMaki : TriggerableEventBase {
        public override void Register() {
            Game.KitchenServices.ObjectContainer.GetObject<RollingMat>().
                 Clicked += OnEventRaised;
        }

        public override void Unregister() {
            Game.KitchenServices.ObjectContainer.GetObject<RollingMat>().
                 Clicked -= OnEventRaised;
        }
    }
}
