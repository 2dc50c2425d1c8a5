/*
 * Ties focus on one custom-menu recipe button to a hints controller found on a parent object.
 * Focus comes from the pointer or from a caller. It reports to that controller, shows a border
 * and, under joystick control, forwards pointer enter and exit to the button on the same object.
 * HandleGamepad does nothing until the pizza service exists and the custom menu has been
 * introduced. After that it maps the add/remove and ingredient-tooltip buttons onto the button's
 * selection and tooltip, using the given prompt prefab and parent.
 */
using CS.GUI;
using CS.GUI.RecipeMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pizza
{
    public class GUIPizzaCustomMenuButtonHintsHandler : MonoBehaviour, IRecipeMenuHintsHandler
    {
        [SerializeField] private Image border;

        private GUIPizzaCustomMenuRecipeButton recipeButton;

        private GUICustomMenuHintsControllerBase hintsHandler;

        /// <summary>
        /// Looked up on first use and cached by ??=, so later accesses skip the parent search.
        /// </summary>
        private GUICustomMenuHintsControllerBase HintsHandler
        {
            get { return hintsHandler ??= GetComponentInParent<GUICustomMenuHintsControllerBase>(); }
        }

        private void OnEnable()
        {
            if (recipeButton == null)
            {
                recipeButton = GetComponent<GUIPizzaCustomMenuRecipeButton>();
            }
        }

        private void OnDisable()
        {
            // Ending focus on disable turns the border off and tells the controller that this
            // handler has lost focus.
            OnFocusEnded();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnFocus();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnFocusEnded();
        }

        public void OnFocus()
        {
            HintsHandler.OnFocused(this);
            border.enabled = true;
            if (Game.Input.JoystickControl)
            {
                recipeButton.OnPointerEnter(null);
            }
        }

        public void OnFocusEnded()
        {
            // Null-conditional because GetComponentInParent can return null here, for example when
            // called from OnDisable.
            HintsHandler?.OnFocusEnded(this);
            border.enabled = false;

            if (Game.Input.JoystickControl)
            {
                recipeButton.OnPointerExit(null);
            }
        }

        public void HandleGamepad(GUIInputTutorial customPrefab, GameObject customParent)
        {
            if (!Game.Services.TryGetService(out PizzaService service))
            {
                Debug.LogError("Service was unobtainable, early return");
                return;
            }

            if (!service.CustomMenuService.WasAlreadyIntroduced)
            {
                Debug.Log("Menu was not yet focused, early return");
                return;
            }

            if (Game.Input.JoystickControl)
            {
                HandleGamepadInput(customPrefab, customParent);
            }
        }

        private void HandleGamepadInput(GUIInputTutorial customPrefab, GameObject customParent)
        {
            // The prompt follows the state: an unselected recipe shows the add hint and a selected
            // one shows the remove hint. The same press then selects or deselects.
            var locIdToUse = !recipeButton.IsSelected ? "ui_customMenu_hint_add" : "ui_customMenu_hint_remove";
            if (Game.Input.RecipeSelected.GetButtonDown(true, locIdToUse, customPrefab, customParent))
            {
                if (recipeButton.IsSelected)
                {
                    recipeButton.HandleRecipeDeselection();
                }
                else
                {
                    recipeButton.ButtonClicked();
                }
            }

            // The tooltip is driven through the button's info tooltip handler with null event
            // data, as if a pointer entered or left it.
            locIdToUse = !recipeButton.IsTooltipShown ? "dlc_pizza_display_ingredients_tooltip_enable" : "dlc_pizza_display_ingredients_tooltip_disable";
            if (Game.Input.ShowRecipeDetails.GetButtonDown(true, locIdToUse, customPrefab, customParent, true))
            {
                if (!recipeButton.IsTooltipShown)
                {
                    recipeButton.InfoTooltipHandler.OnPointerEnter(null);
                }
                else
                {
                    recipeButton.InfoTooltipHandler.OnPointerExit(null);
                }
            }
        }
    }
}
