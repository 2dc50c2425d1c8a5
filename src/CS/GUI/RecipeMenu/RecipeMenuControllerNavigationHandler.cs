/*
 * Forwards focus gained and lost on this object to the nearest IRecipeMenuHintsHandler among its
 * parents, which is looked up on first use and cached. While none is found, the lookup repeats on
 * each call and the calls do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CS.GUI.RecipeMenu
{
    public class RecipeMenuControllerNavigationHandler : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        private IRecipeMenuHintsHandler hintsHandler;
        private IRecipeMenuHintsHandler HintsHandler => hintsHandler ?? (hintsHandler = GetComponentInParent<IRecipeMenuHintsHandler>());

        public void OnSelect(BaseEventData eventData)
        {
            HintsHandler?.OnFocus();
        }

        public void OnDeselect(BaseEventData eventData)
        {
            HintsHandler?.OnFocusEnded();
        }
    }
}
