/*
 * A level-up popup. OpenWindow sets the supplier icon and message, then fills two content panels
 * before opening the window. The first panel holds the awarded belt icon plus each unlocked
 * recipe, and the second holds ingredient icons from the supplier's products and the extra
 * unlocked products. Both panels are filled from one shared data list, cleared before each fill,
 * with the belt and recipe panel filled first. The close button and, under joystick control, the
 * UI cancel input close the window.
 */
using System.Collections.Generic;
using CS.GUI;
using Sushi.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI {
    public class GUISushiLevelUpPopup : GUIGenericWindow {
        [Header("SushiLevelUpPopup")]
        [SerializeField] private Button closeButton;
        [SerializeField] private Image supplierIcon;
        [SerializeField] private AutoLocalizedTextMeshProUGUI supplierMessage;
        [SerializeField] private UnlockedObjectsPanel unlockedElements;
        [SerializeField] private UnlockedObjectsPanel unlockedIngredients;

        protected override bool ShouldHideCursorForJoystick => true;

        /// <summary>
        /// Used by both panel fills and cleared at the start of each one.
        /// </summary>
        private readonly List<LevelUpPopup.UnlockedElementData> elementsDataCache = new();

        private void Awake() {
            closeButton.onClick.AddListener(CloseWindow);
            // Hides each panel's template object at startup.
            unlockedElements.ObjectPrefab.gameObject.SetActive(false);
            unlockedIngredients.ObjectPrefab.gameObject.SetActive(false);
        }

        private void Update() {
            if (Game.Input.JoystickControl && Game.Input.UICancel.GetButtonDown()) {
                CloseWindow();
            }
        }

        public void OpenWindow(LevelUpRewards rewards, FishSupplier fishSupplier) {
            supplierIcon.sprite = fishSupplier.Icon;
            supplierMessage.text = fishSupplier.UnlockNotificationLongTextLocId;
            
            // Elements are filled before ingredients; each call clears the shared cache first.
            UpdateUnlockedElements(rewards.AwardedBelt, rewards.UnlockedRecipes);
            UpdateUnlockedIngredients(fishSupplier.UnlockedProductIds, rewards.UnlockedAdditionalProducts); 
            
            OpenWindow();
        }

        private void UpdateUnlockedIngredients(List<int> unlockedFishIds, List<int> unlockedOtherProducts) {
            elementsDataCache.Clear();
            // Supplier fish come first, then the other unlocked products, each in list order.
            AddIngredients(elementsDataCache, unlockedFishIds);
            AddIngredients(elementsDataCache, unlockedOtherProducts);

            unlockedIngredients.UpdateView(elementsDataCache);
        }

        private void AddIngredients(List<LevelUpPopup.UnlockedElementData> target, List<int> ingredientIds) {
            foreach (var unlockedId in ingredientIds) {
                var productGroup = ProductsManager.Me.GetProductGroup(unlockedId);
                // Ids with no product group are skipped. Each entry carries only an icon and an
                // empty label key.
                if (productGroup != null) {
                    target.Add(new LevelUpPopup.UnlockedElementData(productGroup.icon, string.Empty));
                }
            }
        }

        private void UpdateUnlockedElements(MasteryBelt rewardsAwardedBelt, List<int> rewardsUnlockedRecipes) {
            elementsDataCache.Clear();
            var config = Game.Configurations.Sushi;
            // The belt statuette is always the first entry, so this panel gets at least one item
            // even when no recipe unlocks.
            elementsDataCache.Add(new LevelUpPopup.UnlockedElementData(
                config.Progression.GetBeltIcon(rewardsAwardedBelt),
                "DLC_Sushi_LevelUpPopup_NewStatuette"));

            foreach (int unlockedRecipe in rewardsUnlockedRecipes) {
                // Recipe ids the configuration cannot resolve are left out.
                if (config.Recipes.TryGetSushiRecipe(unlockedRecipe, out var sushiRecipe)) {
                    elementsDataCache.Add(new LevelUpPopup.UnlockedElementData(sushiRecipe.SmallIcon,
                        sushiRecipe.RecipeNameLocId));
                }
            }

            unlockedElements.UpdateView(elementsDataCache);
        }

        [System.Serializable]
        private class UnlockedObjectsPanel : UIContentPanel<GUISushiLevelUpPopup, Sushi.GUI.LevelUpPopup.GUIUnlockedElement, Sushi.GUI.LevelUpPopup.UnlockedElementData> {
            /// <summary>
            /// Forwards each data entry to its element component.
            /// </summary>
            protected override void SetData(LevelUpPopup.GUIUnlockedElement uiElement, LevelUpPopup.UnlockedElementData dataElement) {
                uiElement.SetData(dataElement);
            }
        }
    }
}
