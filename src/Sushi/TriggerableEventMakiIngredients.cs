/*
 * Plays the maki ingredients tutorial when the cutting machine is clicked, or when a knife context
 * trigger reports a wrong-context attempt with a held item whose asset id is 6510.
 */
using UnityEngine;

namespace Sushi {
    [CreateAssetMenu(
        fileName = FILE_BASE_PATH + nameof(TriggerableEventMakiIngredients),
        menuName = MENU_BASE_PATH + nameof(TriggerableEventMakiIngredients))]
    public class TriggerableEventMakiIngredients : TriggerableEventBase {
        public override void Register() {
            Game.KitchenServices.ObjectContainer.
                 GetObject<SushiCuttingMachine>().
                 Clicked += OnEventRaised;
            // Knife triggers are looked up once here, so triggers added to the container later are
            // not subscribed.
            var knivesContexts = Game.KitchenServices.ObjectContainer.
                                      GetObjects<SushiKnifeContextTrigger>(
                                          false);
            for (var i = 0; i < knivesContexts.Count; i++) {
                knivesContexts[i].TriedWrongContext += OnTriedWrongContext;
            }
        }

        private void OnTriedWrongContext(IMovable heldKnife) {
            // Wrong-context attempts with any other held item are ignored.
            if (heldKnife.AssetId != 6510) {
                return;
            }

            OnEventRaised(tutorialId);
        }

        public override void Unregister() {
            Game.KitchenServices.ObjectContainer.
                 GetObject<SushiCuttingMachine>().
                 Clicked -= OnEventRaised;
            // Mirrors Register, removing the handlers from the triggers the container returns at
            // this point.
            var knivesContexts = Game.KitchenServices.ObjectContainer.
                                      GetObjects<SushiKnifeContextTrigger>(
                                          false);
            for (var i = 0; i < knivesContexts.Count; i++) {
                knivesContexts[i].TriedWrongContext -= OnTriedWrongContext;
            }
        }
    }
}
