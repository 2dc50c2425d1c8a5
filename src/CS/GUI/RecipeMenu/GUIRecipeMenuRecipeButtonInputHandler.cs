/*
 * Handles hover, focus and per-recipe input for one recipe button in the available list. Pointer
 * events and focus calls register it with the hints controller singleton, which routes
 * HandleGamepad to it while it is the target. Keyboard control allows version swapping and opening
 * details. Gamepad control also covers adding or removing the recipe, buying it and upgrading it.
 * Under joystick control, focus changes are forwarded to the selection button as pointer enter and
 * exit.
 */
using System.Linq;
using RecipeMenu;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CS.GUI.RecipeMenu
{
    public class GUIRecipeMenuRecipeButtonInputHandler : MonoBehaviour, IRecipeMenuHintsHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private RecipeMenuSelectionButton recipeMenuSelectionButton;

        [SerializeField]
        private Button addToMenuButton;

        /// <summary>
        /// Looked up by type on every enable; ShowRecipeDetails hides its parent object.
        /// </summary>
        private GUIRecipeMenuAvailableRecipes guiRecipeMenuAvailableRecipes;

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnFocus();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnFocusEnded();
        }

        private void OnEnable()
        {
            guiRecipeMenuAvailableRecipes = FindObjectOfType<GUIRecipeMenuAvailableRecipes>();
        }

        /// <summary>
        /// Ending focus on disable keeps the hints controller from holding a hidden button as its
        /// target.
        /// </summary>
        private void OnDisable()
        {
            OnFocusEnded();
        }

        /// <summary>
        /// Under joystick control, the selection button's pointer-enter handler is called with null
        /// event data, so it cannot rely on that argument.
        /// </summary>
        public void OnFocus()
        {
            LanleTix.TemporalSingleton<GUICustomMenuHintsControllerBase>.Me.OnFocused(this);

            if (Game.Input.JoystickControl)
            {
                recipeMenuSelectionButton.OnPointerEnter(null);
            }
        }

        public void OnFocusEnded()
        {
            LanleTix.TemporalSingleton<GUICustomMenuHintsControllerBase>.Me.OnFocusEnded(this);

            if (Game.Input.JoystickControl)
            {
                recipeMenuSelectionButton.OnPointerExit(null);
            }
        }

        /// <summary>
        /// Chooses by control scheme: keyboard goes to HandleKeyboardInput and anything else to
        /// HandleGamepadInput.
        /// </summary>
        public void HandleGamepad(GUIInputTutorial customPrefab, GameObject customParent)
        {
            if (Game.Input.KeyboardControl)
            {
                HandleKeyboardInput(customPrefab, customParent);
            }
            else
            {
                HandleGamepadInput(customPrefab, customParent);
            }
        }

        /// <summary>
        /// A version swap is offered when UpgradeID is set (not -1) and already among the available
        /// recipes, or when the shown recipe is not its most downgraded version. Example: UpgradeID
        /// -1 on the base version gives no swap. When interaction is limited, the details action is
        /// skipped, but the swap above still works.
        /// </summary>
        private void HandleKeyboardInput(GUIInputTutorial customPrefab, GameObject customParent)
        {
            MenuItemsManager menuItemsManager = Game.Services.GetService<ClassicGameService>().MenuService.MenuItemsManager;
            
            bool hasUpgrade = recipeMenuSelectionButton.Recipe.UpgradeID != -1 &&
                              menuItemsManager.AvailableRecipes.Contains(recipeMenuSelectionButton.Recipe.UpgradeID);
            bool isVersionSwitchable = recipeMenuSelectionButton.Recipe != recipeMenuSelectionButton
                .GetMostDowngradedRecipeVersion(recipeMenuSelectionButton.Recipe);

            if (hasUpgrade || isVersionSwitchable)
            {
                if (Game.Input.RecipeLevelChanged.GetButtonDown(true, "ui_customMenu_hint_swap",
                                                                customPrefab: customPrefab,
                                                                customParent: customParent))
                {
                    recipeMenuSelectionButton.ChangeRecipeVersion();
                }
            }

            if (recipeMenuSelectionButton.IsInteractionLimited)
            {
                return;
            }

            if (Game.Input.RecipeMoreDetails.GetButtonDown(true, "ui_customMenu_hint_see",
                                                           customPrefab: customPrefab,
                                                           customParent: customParent))
            {
                ShowRecipeDetails();
            }
        }

        /// <summary>
        /// Clicks the selection button, then deactivates the available panel's parent object.
        /// </summary>
        private void ShowRecipeDetails()
        {
            recipeMenuSelectionButton.Click();
            guiRecipeMenuAvailableRecipes.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Nothing is handled while the selection button is not interactable. The add or remove
        /// hint key depends on whether the recipe is already on the menu, and a press is ignored
        /// while the add button component is disabled.
        /// </summary>
        private void HandleGamepadInput(GUIInputTutorial customPrefab, GameObject customParent)
        {
            if (!recipeMenuSelectionButton.IsInteractable)
            {
                return;
            }

            if (recipeMenuSelectionButton.IsAvailableForMenu)
            {
                string keyLocKey = recipeMenuSelectionButton.IsSelectedForMenu
                    ? "ui_customMenu_hint_remove"
                    : "ui_customMenu_hint_add";

                if (Game.Input.RecipeSelected.GetButtonDown(true, keyLocKey,
                                                        customPrefab: customPrefab,
                                                        customParent: customParent))
                {
                    if (addToMenuButton.enabled)
                    {
                        recipeMenuSelectionButton.SelectedRecipeForMenu();
                    }
                }
            }

            // An unavailable recipe offers buying when affordable. An available one offers
            // upgrading when it is upgradable and its upgrade, looked up by UpgradeID among the
            // current content's recipes, reports CanBeUnlocked. Both use the RecipeBuy action, and
            // only one branch runs per call.
            if (!recipeMenuSelectionButton.IsAvailableForMenu)
            {
                if (recipeMenuSelectionButton.BuyRecipeButton.recipe.CanAfford()
                    && Game.Input.RecipeBuy.GetButtonDown(true, "ui_customMenu_hint_buy",
                                                        customPrefab: customPrefab,
                                                        customParent: customParent))
                {
                    recipeMenuSelectionButton.BuyRecipeButton.Buy();
                }
            }
            else
            {
                if (recipeMenuSelectionButton.Recipe.IsUpgradable() &&
                    Game.Configurations.Common.Recipes
                    .GetRecipesByContentID(LanleTix.Singleton<GameManager>.Me.CurrentContentIDs)
                    .FirstOrDefault(x => x.ID == recipeMenuSelectionButton.Recipe.UpgradeID)?.CanBeUnlocked() == true)
                {
                    if (Game.Input.RecipeBuy.GetButtonDown(true, "ui_customMenu_hint_upgradeDish",
                        customPrefab: customPrefab,
                        customParent: customParent))
                    {
                        recipeMenuSelectionButton.BuyRecipeButton.Upgrade();
                    }
                }
            }

            // Same swap rule as the keyboard path.
            MenuItemsManager menuItemsManager = Game.Services.GetService<ClassicGameService>().MenuService.MenuItemsManager;
            
            bool hasUpgrade = recipeMenuSelectionButton.Recipe.UpgradeID != -1 &&
                              menuItemsManager.AvailableRecipes.Contains(recipeMenuSelectionButton.Recipe.UpgradeID);
            bool isVersionSwitchable = recipeMenuSelectionButton.Recipe != recipeMenuSelectionButton
                .GetMostDowngradedRecipeVersion(recipeMenuSelectionButton.Recipe);

            if (hasUpgrade || isVersionSwitchable)
            {
                if (Game.Input.RecipeLevelChanged.GetButtonDown(true, "ui_customMenu_hint_swap",
                                                                customPrefab: customPrefab,
                                                                customParent: customParent))
                {
                    recipeMenuSelectionButton.ChangeRecipeVersion();
                }
            }

            // Details open on button release here, while the keyboard path opens them on press.
            if (Game.Input.RecipeMoreDetails.GetButtonUp(true, "ui_customMenu_hint_see",
                                                          customPrefab: customPrefab,
                                                          customParent: customParent))
            {
                ShowRecipeDetails();
            }
        }
    }
}
