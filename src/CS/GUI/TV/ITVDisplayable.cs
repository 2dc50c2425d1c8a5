/*
 * Contract for an item in the TV recipe menu: it receives a Recipe together with its
 * TVUIOrdersChoice menu, reacts to clicks and cancellation, and exposes its recipe, transform and
 * content mover.
 */
using UnityEngine;

namespace CS.GUI.TV {
    public interface ITVDisplayable
    {
        void SetData(Recipe r, TVUIOrdersChoice choiceMenu);
        void Click();
        void CancelRecipe();
        GUIContentMover GetContentMover();
        Transform GetTransform();
        Recipe GetRecipe();
    }
}
