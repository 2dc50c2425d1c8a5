/*
 * Plays a tutorial when a checkout spawn point is clicked, choosing the video by the kind of
 * checkout.
 */
using System.Linq;
using UnityEngine;

namespace Sushi {
    [CreateAssetMenu(
        fileName = FILE_BASE_PATH + nameof(TriggerableEventSushiCheckout),
        menuName = MENU_BASE_PATH + nameof(TriggerableEventSushiCheckout)
    )]
    public class TriggerableEventSushiCheckout : TriggerableEventBase {
        [SerializeField]
        private int specialId;

        public override void Register() {
            var checkouts = Game.KitchenServices.ObjectContainer.GetObjects<
                SushiCheckoutSpawnPoint>(false);
            for (var i = 0; i < checkouts.Count; i++) {
                checkouts[i].Clicked += OnClicked;
            }
        }

        private void OnClicked(SushiCheckoutSpawnPoint clickedCheckout) {
            // A nonzero specialId makes this a special-checkout trigger: only ids in
            // SPECIAL_CHECKOUTS_IDS fire it, and regular checkouts are ignored. Otherwise a
            // nonzero tutorialId fires on a regular checkout. If both ids are zero, nothing fires.
            if (specialId != 0) {
                if (SushiConsts.SPECIAL_CHECKOUTS_IDS.Contains(clickedCheckout.id)) {
                    OnEventRaised(specialId);
                    Unregister();
                }

                return;
            }

            // Example: with specialId 0 and tutorialId 12, a click on a regular checkout plays
            // video 12.
            if (tutorialId != 0
                && SushiConsts.REGULAR_CHECKOUTS_IDS.Contains(clickedCheckout.id)) {
                OnEventRaised(tutorialId);
                Unregister();
            }
        }

        public override void Unregister() {
            var checkouts = Game.KitchenServices.ObjectContainer.GetObjects<
                SushiCheckoutSpawnPoint>(false);
            for (var i = 0; i < checkouts.Count; i++) {
                checkouts[i].Clicked -= OnClicked;
            }
        }
    }
}
