/*
 * Serves as a focus placeholder for the selected-recipes list. It counts as active only while
 * enabled and while at least one entry's GameObject is active. When a joystick selects it, it
 * passes the selection on to the first visible entry, or to its right neighbour when the list is
 * empty.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI.RecipeMenu
{
    public class GUIRecipeMenuSelectedRecipesNavigationHelper : Selectable
    {
        [SerializeField] private GUIRecipeMenuSelectedRecipes guiSelectedRecipes;

        public override bool IsActive()
        {
            if (isActiveAndEnabled)
            {
                return guiSelectedRecipes.CurrentlySelectedRecipes.Any(x => x.gameObject.activeSelf);
            }

            return false;
        }

        public override void OnSelect(BaseEventData eventData)
        {
            if (!Game.Input.JoystickControl)
            {
                return;
            }

            base.OnSelect(eventData);

            StartCoroutine(DelayedRedirect());
        }

        private IEnumerator DelayedRedirect()
        {
            // Waits one frame so the redirect runs after the current selection event has finished.
            yield return null;
            var firstRecipe = guiSelectedRecipes.CurrentlySelectedRecipes.FirstOrDefault(x => x.gameObject.activeSelf);
            if (firstRecipe != null)
            {
                EventSystem.current.SetSelectedGameObject(firstRecipe.gameObject);
            }
            else if (navigation.selectOnRight != null)
            {
                EventSystem.current.SetSelectedGameObject(navigation.selectOnRight.gameObject);
            }
        }
    }
}
