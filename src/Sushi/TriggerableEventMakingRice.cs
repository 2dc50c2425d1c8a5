/*
 * Plays the rice tutorial when the rice cooker is clicked or when a product with id 6200 is
 * bought.
 */
using UnityEngine;

namespace Sushi {
    [CreateAssetMenu(
        fileName = FILE_BASE_PATH + nameof(TriggerableEventMakingRice),
        menuName = MENU_BASE_PATH + nameof(TriggerableEventMakingRice))]
    public class TriggerableEventMakingRice : TriggerableEventBase {
        public override void Register() {
            Game.KitchenServices.ObjectContainer.GetObject<RiceCooker>().
                 Clicked += OnEventRaised;
            // OnBuy is a static event, so the handler stays attached until Unregister removes it.
            Product.OnBuy += OnProductOnBuy;
        }

        private void OnProductOnBuy(Product obj) {
            if (obj.ID != 6200) {
                return;
            }

            OnEventRaised();
        }

        public override void Unregister() {
            Game.KitchenServices.ObjectContainer.GetObject<RiceCooker>().
                 Clicked -= OnEventRaised;
            Product.OnBuy -= OnProductOnBuy;
        }
    }
}
