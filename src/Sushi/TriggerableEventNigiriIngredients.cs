/*
 * Plays the nigiri ingredients tutorial when the nigiri creation stand is clicked or when the
 * knife with id 6503 is clicked.
 */
using UnityEngine;

namespace Sushi {
    [CreateAssetMenu(
        fileName = FILE_BASE_PATH + nameof(TriggerableEventNigiriIngredients),
        menuName = MENU_BASE_PATH + nameof(TriggerableEventNigiriIngredients)
    )]
    public class TriggerableEventNigiriIngredients : TriggerableEventBase {
        public override void Register() {
            Game.KitchenServices.ObjectContainer.GetObject<NigiriCreationStand>().
                 Clicked += OnEventRaised;
            // KnifeBetter.Clicked is a static event that carries the clicked knife, so
            // OnKnifeClicked filters by id.
            KnifeBetter.Clicked += OnKnifeClicked;
        }

        private void OnKnifeClicked(KnifeBetter clickedKnife) {
            if (clickedKnife.id != 6503) {
                return;
            }

            OnEventRaised();
        }

        public override void Unregister() {
            Game.KitchenServices.ObjectContainer.GetObject<NigiriCreationStand>().
                 Clicked -= OnEventRaised;
            KnifeBetter.Clicked -= OnKnifeClicked;
        }
    }
}
