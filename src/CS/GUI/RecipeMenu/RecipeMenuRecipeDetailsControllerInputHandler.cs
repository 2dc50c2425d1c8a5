/*
 * Handles joystick input while a recipe's details are open, showing hints and acting on button
 * presses. The back button closes the details view, and a single buy button either unlocks the
 * recipe or upgrades it. The details display and the buy/upgrade button are taken from children on
 * each enable, so ShowHintsForJoystick relies on OnEnable having run.
 */
using System.Linq;
using UnityEngine;
using CS.GUI.ScreenUI;
using CS.GUI.TV;

namespace CS.GUI.RecipeMenu
{
    public class RecipeMenuRecipeDetailsControllerInputHandler : MonoBehaviour
    {
        [SerializeField] private GUIRecipeMenuAvailableRecipes availableRecipesPanel;

        private TVUIRecipeInfo recipeDetailedInfo;
        private BuyRecipeButton buyOrUpgradeButton;

        private void OnEnable()
        {
            recipeDetailedInfo = GetComponentInChildren<TVUIRecipeInfo>();
            buyOrUpgradeButton = GetComponentInChildren<BuyRecipeButton>();
        }

        public void ShowHintsForJoystick(GUIInputTutorial customPrefab, GameObject customParent)
        {
            if (Game.Input.RecipeLessDetails.GetButtonDown(true, "ui_customMenu_hint_back", customPrefab, customParent, false))
            {
                availableRecipesPanel.HandleRecipeDetailsViewClosed();
            }

            // Buy and upgrade share one input and exclude each other: a recipe that can still be
            // unlocked never shows the upgrade hint.
            if (recipeDetailedInfo.Recipe.CanBeUnlocked())
            {
                if (Game.Input.RecipeBuy.GetButtonDown(true, "ui_customMenu_hint_buy", customPrefab, customParent, false))
                {
                    buyOrUpgradeButton.Buy();
                }
            }
            else if (recipeDetailedInfo.Recipe.IsUpgradable())
            {
                // The upgrade ID may not resolve within the current content set; when it does
                // not, FirstOrDefault gives null and no upgrade hint is shown.
                var upgradedRecipe = Game.Configurations.Common.Recipes
                                                   .GetRecipesByContentID(LanleTix.Singleton<GameManager>.Me.CurrentContentIDs)
                                                   .FirstOrDefault(x => x.ID == recipeDetailedInfo.Recipe.UpgradeID);

                // The upgrade hint appears only when the upgraded version exists in the current
                // content and can itself be unlocked.
                if (upgradedRecipe != null && upgradedRecipe.CanBeUnlocked())
                {
                    if (Game.Input.RecipeBuy.GetButtonDown(true, "ui_customMenu_hint_upgradeDish", customPrefab, customParent, false))
                    {
                        buyOrUpgradeButton.Upgrade();
                    }
                }
            }
        }
    }
}
