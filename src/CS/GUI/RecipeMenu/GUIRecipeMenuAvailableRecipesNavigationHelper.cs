/*
 * A selectable placeholder that redirects selection under joystick control. One frame after it is
 * selected, it passes selection to the recipe list's default button if that panel is active.
 * Otherwise it goes to the first active details element, and failing that to its own left
 * navigation target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI.RecipeMenu
{
    public class GUIRecipeMenuAvailableRecipesNavigationHelper : Selectable
    {
        [SerializeField] private GUIRecipeMenuAvailableRecipes guiAvailableRecipes;
        [SerializeField] private List<Selectable> detailsDefaultElements;


        public override void OnSelect(BaseEventData eventData)
        {
            if (!Game.Input.JoystickControl)
                return;
            
            base.OnSelect(eventData);
            StartCoroutine(DelayedRedirect());
        }

        private IEnumerator DelayedRedirect()
        {
            // Waits one frame, so the redirect happens after this selection has finished
            // processing.
            yield return null;

            if (guiAvailableRecipes.gameObject.activeInHierarchy)
            {
                guiAvailableRecipes.SelectDefaultButton();
                yield break;
            }

            foreach (Selectable button in detailsDefaultElements)
            {
                if (button.gameObject.activeInHierarchy)
                {
                    EventSystem.current.SetSelectedGameObject(button.gameObject);
                    yield break;
                }
            }

            if (navigation.selectOnLeft != null)
            {
                EventSystem.current.SetSelectedGameObject(navigation.selectOnLeft.gameObject);
            }
        }
    }
}
