/*
 * Base for a recipe tab. Subclasses choose which recipes to show, and the base fills a list of
 * RecipesListElement rows, wiring each row's buttons to the list view's details and buy actions.
 * It also keeps gamepad focus and scrolling working. The list is rebuilt on Init and every time
 * the tab is enabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CS.GUI;
using Rewired;

namespace Pizza.GUI.PhoneUI
{
    public abstract class RecipesListViewTab : MonoBehaviour
    {
        [HeaderAttribute("Recipes List View")]
        [SerializeField] private RecipesListUI recipesList = default;
        [Header("Scroll Rect Settings")]
        [SerializeField, Tooltip("Vertical scroll view for recipes")] private ScrollRect scrollView = default;
        [SerializeField, Tooltip("Joystick scrolling speed multiplier"), Range(0.1f, 10)] private float scrollSpeed = 1f;
        [SerializeField] protected GUIJoystickScrollViewUpdater joystickScrollViewUpdater = default;

        /// <summary>
        /// Each row's details and buy callbacks capture that row's own recipe and call into
        /// parentBehaviour, the owning list view.
        /// </summary>
        [System.Serializable]
        public class RecipesListUI : UIContentPanel<RecipesListView, RecipesListElement, PizzaRecipeBase>
        {
            protected override void SetData(RecipesListElement uiElement, PizzaRecipeBase dataElement)
            {
                uiElement.SetData(dataElement, 
                    () => 
                    {
                        parentBehaviour.ShowRecipeDetails(dataElement);
                    }, 
                    () =>
                    {
                        parentBehaviour.BuyRecipe(dataElement);
                    });
            }
        }

        /// <summary>
        /// Subclasses override this; the base returns null and passes it on to UpdateView.
        /// </summary>
        protected virtual List<PizzaRecipeBase> GetTargetRecipes() => null;

        public void Init() => UpdateList();

        /// <summary>
        /// The tab subscribes on enable and unsubscribes on disable, so a hidden tab does not react
        /// to controller changes.
        /// </summary>
        protected virtual void OnEnable()
        {
            UpdateList();
            Game.Input.OnControllerChanged += OnControllerChanged;
        }

        private void OnDisable() => Game.Input.OnControllerChanged -= OnControllerChanged;

        protected virtual void Update()
        {
            if (Game.Input.JoystickControl)
            {
                // Each frame under joystick control, the rows' details buttons are passed to the
                // scroll updater.
                joystickScrollViewUpdater.Update(recipesList.DisplayedElements.Select(x => x.DetailsButton.gameObject), false);
            }
        }

        public virtual void UpdateList()
        {
            var targetRecipes = GetTargetRecipes();
            recipesList.UpdateView(targetRecipes);

            // Selecting the first row's details button gives gamepad navigation a starting point;
            // with no rows, the selection is left alone.
            if (recipesList.DisplayedElements.Any())
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(recipesList.DisplayedElements.First().DetailsButton.gameObject);
            }
        }

        private void OnControllerChanged(ControllerType controllerType)
        {
            // Switching to a joystick re-selects the first row for the same reason.
            if (controllerType == ControllerType.Joystick && recipesList.DisplayedElements.Any())
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(recipesList.DisplayedElements.First().DetailsButton.gameObject);
            }
        }
    }
}
