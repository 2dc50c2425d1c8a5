/*
 * Handles gamepad hints for the recipe menu using a given GUIInputTutorial prefab and parent
 * object, and receives notice when focus starts and ends.
 */
using UnityEngine;

namespace CS.GUI.RecipeMenu {
    public interface IRecipeMenuHintsHandler
    {
        void HandleGamepad(GUIInputTutorial customPrefab, GameObject customParent);
        void OnFocus();
        void OnFocusEnded();
    }
}
