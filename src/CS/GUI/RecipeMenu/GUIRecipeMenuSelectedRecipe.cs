/*
 * Represents one row of the selected menu: it shows the recipe's name key, icon and workload, and
 * it removes the recipe or toggles it as dish of the day. All rows share a static list, used to
 * clear the other rows' stars, and a static dish-of-the-day ID. Removal goes through the
 * available-recipes panel when the recipe is spawned there, otherwise straight to the selected
 * panel. Rows register with the hints controller on focus and answer gamepad input only under
 * joystick control.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace CS.GUI.RecipeMenu
{
    public class GUIRecipeMenuSelectedRecipe : MonoBehaviour, IRecipeMenuHintsHandler
    {
        /// <summary>
        /// Recipe ID of the dish of the day, or -1 for none; shared by every row.
        /// </summary>
        public static int DishesOfDayID = -1;
        public int RecipeID { get; private set; }

        /// <summary>
        /// Shared by all rows: each row adds itself in Awake and removes itself in OnDestroy.
        /// </summary>
        private static List<GUIRecipeMenuSelectedRecipe> recipesList;

        /// <summary>
        /// Found by type when the first row wakes, then reused by every later row.
        /// </summary>
        private static GUIRecipeMenuAvailableRecipes availableRecipes;

        private Selectable selectable;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI dishName;

        [SerializeField]
        private TMPro.TextMeshProUGUI dishWorkload;

        [SerializeField]
        private Image starFilling;

        [SerializeField]
        private Image dishIcon;

        [SerializeField]
        private Button starButton;

        [SerializeField]
        private GameObject star;

        [SerializeField]
        private Button removeDishButton;

        [SerializeField]
        private Selectable navigationSelectable;

        public bool IsActive => gameObject.activeSelf;

        public Selectable NavigationSelectable => navigationSelectable;

        /// <summary>
        /// Listeners are cleared before being added, and the controller event is unsubscribed
        /// before subscribing, so exactly one handler of each stays attached.
        /// </summary>
        private void Awake()
        {
            if (recipesList == null)
            {
                recipesList = new List<GUIRecipeMenuSelectedRecipe>();
            }

            if (availableRecipes == null)
            {
                availableRecipes = FindObjectOfType<GUIRecipeMenuAvailableRecipes>();
            }

            if (selectable == null)
            {
                selectable = GetComponent<Selectable>();
            }

            recipesList.Add(this);
            starButton.onClick.RemoveAllListeners();
            starButton.onClick.AddListener(SetDishOfTheDay);

            removeDishButton.onClick.RemoveAllListeners();
            removeDishButton.onClick.AddListener(RemoveRecipe);

            Game.Input.OnControllerChanged -= OnControllerChanged;
            Game.Input.OnControllerChanged += OnControllerChanged;
        }

        /// <summary>
        /// The row's own selectable is interactable only while joystick control is active.
        /// </summary>
        private void OnControllerChanged(ControllerType controllerType)
        {
            selectable.interactable = Game.Input.JoystickControl;
        }

        /// <summary>
        /// The star shows only when the ManagersTrust perk exists and is unlocked.
        /// </summary>
        private void OnEnable()
        {
            if (SkillSystem.TryGetPerkStatic<ManagersTrust>(out ManagersTrust managerTrustPerk))
            {
                star.SetActive(managerTrustPerk.IsUnlock);
            }
            else
            {
                star.SetActive(false);
            }
            
            selectable.interactable = Game.Input.JoystickControl;
        }

        /// <summary>
        /// Checks whether RecipeID matches any recipe spawned in the available panel. If so, that
        /// panel removes it; otherwise the recipe template is removed from the selected panel
        /// through the kitchen's creation view.
        /// </summary>
        public void RemoveRecipe()
        {
            bool hasASlotInMenu = false;

            foreach (RecipeMenuSelectionButton menuItem in availableRecipes.SpawnedRecipes)
            {
                if (menuItem.Recipe.ID == RecipeID)
                {
                    hasASlotInMenu = true;
                }
            }

            if (hasASlotInMenu)
            {
                availableRecipes.RemoveRecipe(RecipeID);
            }
            else
            {
                GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.SelectedRecipesPanel.RemoveRecipeFromList(LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(RecipeID));
            }
        }

        private void OnDestroy()
        {
            recipesList?.Remove(this);
            starButton.onClick.RemoveListener(SetDishOfTheDay);
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        /// <summary>
        /// The name is a localization key built from the ID (12 gives "recipe_12"), and the icon
        /// comes from the recipe template.
        /// </summary>
        public void Set(int recipeID, float workload)
        {
            RecipeID = recipeID;
            dishName.text = $"recipe_{recipeID}";
            dishIcon.sprite = LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(recipeID).image;
            dishWorkload.text = workload.ToString();
        }

        /// <summary>
        /// Turns every other row's star transparent, then toggles this one. A white star goes clear
        /// and resets DishesOfDayID to -1 if it pointed here; any other colour makes this row the
        /// dish of the day. Example: with row A starred, pressing B clears A, sets the ID to B's
        /// recipe and turns B white.
        /// </summary>
        private void SetDishOfTheDay()
        {
            Color notSelectedStarColor = new Color(1, 1, 1, 0);
            foreach (GUIRecipeMenuSelectedRecipe recipe in recipesList)
            {
                if (recipe != this)
                {
                    recipe.starFilling.color = notSelectedStarColor;
                }
            }

            if (starFilling.color == Color.white)
            {
                if (DishesOfDayID == RecipeID)
                {
                    DishesOfDayID = -1;
                }

                starFilling.color = notSelectedStarColor;
            }
            else
            {
                DishesOfDayID = RecipeID;
                starFilling.color = Color.white;
            }
        }

        /// <summary>
        /// Acts only under joystick control and while the remove button is interactable. Removal
        /// also needs the creation view's CanModifySelectedList. The dish-of-the-day toggle needs
        /// the unlocked perk, and its hint key switches to the off variant when this row is already
        /// the dish.
        /// </summary>
        public void HandleGamepad(GUIInputTutorial customPrefab, GameObject customParent)
        {
            if (!Game.Input.JoystickControl)
                return;

            if (!removeDishButton.interactable)
                return;

            if (Game.Input.RecipeSelected.GetButtonDown(true, "ui_customMenu_hint_remove",
                                                        customPrefab: customPrefab,
                                                        customParent: customParent)
                && GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.CanModifySelectedList)
            {
                RemoveRecipe();
            }

            if (SkillSystem.TryGetPerkStatic<ManagersTrust>(out ManagersTrust managerTrustPerk) && managerTrustPerk.IsUnlock)
            {
                string keyLocKey = RecipeID == DishesOfDayID
                    ? "ui_customMenu_hint_toggleDishOfTheDay_off"
                    : "ui_customMenu_hint_toggleDishOfTheDay_on";

                if (Game.Input.SelectDishOfTheDay.GetButtonDown(true, keyLocKey, customPrefab: customPrefab, customParent: customParent))
                {
                    SetDishOfTheDay();
                }
            }
        }

        /// <summary>
        /// Called by the creation view's tutorial helper for every selected row.
        /// </summary>
        public void SetRemoveDishButtonInteractability(bool desiredValue)
        {
            removeDishButton.interactable = desiredValue;
        }

        public void OnFocus()
        {
            LanleTix.TemporalSingleton<GUICustomMenuHintsControllerBase>.Me.OnFocused(this);
        }

        public void OnFocusEnded()
        {
            LanleTix.TemporalSingleton<GUICustomMenuHintsControllerBase>.Me.OnFocusEnded(this);
        }
    }
}
