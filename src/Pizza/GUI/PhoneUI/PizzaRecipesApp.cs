using Baking.GUI.PhoneUI;
using UnityEngine;

namespace Pizza.GUI.PhoneUI {
    [AddComponentMenu("UI Pizza Recipes App")]
    public class PizzaRecipesApp : MobileApp {

        private const string ANIMBOOL_PINNED = "Pinned";

        [SerializeField] private Animator pinnedViewAnimator;

        /// <summary>
        /// Any phone window opening drops the pinned layout; pinning a recipe sets it again.
        /// </summary>
        protected override void InitView() {
            base.InitView();
            PhoneController.Me.WindowOpened += () => ToggleDetailsPinnedView(false);
        }

        public void ToggleDetailsPinnedView(bool pinned) {
            if (pinnedViewAnimator != null) {
                pinnedViewAnimator.SetBool(ANIMBOOL_PINNED, pinned);
            }
        }
    }
}
