/*
 * Keeps the panel of recipes picked for a custom menu and checks it against two requirements: a
 * minimum dish count taken from configuration, and a minimum total workload of twice the player's
 * fame-level max dish intensity. Every add or remove goes through RecipesChanged, which toggles a
 * recipe in or out, refreshes the dish-count indicator and then adjusts CurrentWorkload. The
 * CurrentWorkload setter refreshes the workload indicator and raises MenuWorkloadChanged with the
 * combined result. Entries are pooled: hidden ones stay in the list and are reused for the same
 * recipe ID, so counts and GetMenu consider only active entries. PrepareWindow clears the panel
 * and replays the last non-contest menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RecipeMenu;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Navigation = UnityEngine.UI.Navigation;
using WI;

namespace CS.GUI.RecipeMenu
{
    public class
    GUIRecipeMenuSelectedRecipes : UnityEngine.MonoBehaviour

    {

        [SerializeField] private GUIRecipeMenuSelectedRecipesNavigationHelper navigationHelper;

        /// <summary>
        /// Raised from the CurrentWorkload setter with whether both requirements are now met, not
        /// only the workload one.
        /// </summary>
        public Action<bool> MenuWorkloadChanged;

        [Header("Requirements style")] [SerializeField]
        private Sprite inactiveCheckmark;

        [SerializeField] private Sprite activeCheckmark;

        [Header("Requirement - workload")] [SerializeField]
        private AutoLocalizedTextMeshProUGUI workloadData;

        [SerializeField] private Image workloadTick;

        [Header("Requirement - dish count")] [SerializeField]
        private AutoLocalizedTextMeshProUGUI dishAmountData;

        [SerializeField] private Image dishAmountTick;

        [Header("Selected recipes list")] [SerializeField]
        private GameObject selectedRecipeTemplate;

        [SerializeField] private Transform contentParent;


        /// <summary>
        /// Pool of entry instances in display order; hidden entries are kept here for reuse rather
        /// than destroyed.
        /// </summary>
        private List<GUIRecipeMenuSelectedRecipe> currentlySelectedRecipes = new List<GUIRecipeMenuSelectedRecipe>();

        private float currentWorkload;

        public float CurrentWorkload
        {
            get => currentWorkload;
            // Every assignment, including the reset to zero in PrepareWindow, refreshes the
            // workload text and tick and notifies listeners.
            private set
            {
                currentWorkload = value;
                workloadData.text = GetWorkloadRequirementString();
                SetRequirementTextStyle(workloadData, workloadTick, CurrentWorkload < RequiredWorkFlow);
                MenuWorkloadChanged?.Invoke(SelectedMenuMeetsAllRequirements);
            }
        }

        public bool SelectedMenuMeetsAllRequirements =>
            SelectedMenuMeetsWorkloadRequirements && NumberOfCurrentlySelectedRecipes >= minDishesRequiredInMenu;

        public bool SelectedMenuMeetsWorkloadRequirements => CurrentWorkload >= RequiredWorkFlow;

        private FameInfo currentPlayerFameInfo => Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel);

        /// <summary>
        /// For example, a fame level whose maxDishIntensity is 5 needs a total workload of 10,
        /// which GetWorkloadRequirementString shows as "10+".
        /// </summary>
        public float RequiredWorkFlow => currentPlayerFameInfo.maxDishIntensity * 2;

        public int NumberOfCurrentlySelectedRecipes =>
            currentlySelectedRecipes.Count(selected => selected.IsActive);

        public IReadOnlyList<GUIRecipeMenuSelectedRecipe> CurrentlySelectedRecipes =>
            currentlySelectedRecipes;

        private int minDishesRequiredInMenu => Game.Configurations.MenuSelectionSettings.DishesRequiredForMenuSelection;

        public void PrepareWindow(MenuService menuService)
        {
            // Hides every pooled entry before the workload reset, so the active count starts from
            // zero.
            foreach (var selectedRecipe in currentlySelectedRecipes)
            {
                selectedRecipe.gameObject.SetActive(false);
            }

            CurrentWorkload = 0;
            dishAmountData.text = GetDishCountRequirementString();
            SetRequirementTextStyle(dishAmountData, dishAmountTick, NumberOfCurrentlySelectedRecipes < minDishesRequiredInMenu);

            // Each stored ID is toggled through RecipesChanged. An ID not found among all recipes
            // gives null and is skipped there. An ID listed twice would be toggled back out.
            foreach (var recipeID in menuService.MenuItemsManager.LastNonContestMenu)
            {
                var newRecipe = Game.Configurations.Common.Recipes.AllRecipes.Find(r => r.ID == recipeID);
                RecipesChanged(newRecipe);
            }
        }

        /// <summary>
        /// Only active entries count, so a hidden pooled entry for the same ID does not make the
        /// recipe look selected.
        /// </summary>
        private bool ContainsRecipe(int recipeID) =>
            currentlySelectedRecipes.Any(recipeData => recipeData.RecipeID == recipeID && recipeData.IsActive);

        public void HandleRecipeChange(Recipe recipe)
        {
            RecipesChanged(recipe);
        }

        private string GetDishCountRequirementString()
        {
            return $"{minDishesRequiredInMenu}+ {Localization.Get("ui_customMenu_recipes")}";
        }

        public string GetWorkloadRequirementString()
        {
            return $"{RequiredWorkFlow}+";
        }

        /// <summary>
        /// Reuses a hidden entry for the same recipe ID when one exists and moves it to the end of
        /// the list, so list order follows the order recipes were added. Otherwise it instantiates
        /// the template under the content parent.
        /// </summary>
        private GUIRecipeMenuSelectedRecipe GetOrAddSelectedRecipe(Recipe recipe)
        {
            var recipeToAdd = currentlySelectedRecipes.FirstOrDefault(recipeData => !recipeData.IsActive && recipeData.RecipeID == recipe.ID);
            if (recipeToAdd == null)
            {
                recipeToAdd = Instantiate(selectedRecipeTemplate, contentParent)
                              .GetComponent<GUIRecipeMenuSelectedRecipe>();
                currentlySelectedRecipes.Add(recipeToAdd);
            }
            else
            {
                int index = currentlySelectedRecipes.IndexOf(recipeToAdd);
                currentlySelectedRecipes.RemoveAt(index);
                currentlySelectedRecipes.Add(recipeToAdd);
            }

            return recipeToAdd;
        }

        private void AddRecipeToList(Recipe recipe)
        {
            var newRecipe = GetOrAddSelectedRecipe(recipe);
            newRecipe.Set(recipe.ID, recipe.WorkloadIntensity);
            // Keeps the on-screen order in step with the list order that GetMenu and the
            // navigation chain use.
            newRecipe.transform.SetAsLastSibling();
            newRecipe.gameObject.SetActive(true);

            UpdateListElementsNavigation();
        }

        public void RemoveRecipeFromList(Recipe recipe)
        {
            var recipeToDeactivate = currentlySelectedRecipes.FirstOrDefault(recipeData => recipeData.RecipeID == recipe.ID);
            if (recipeToDeactivate != null)
            {
                recipeToDeactivate.gameObject.SetActive(false);
                UpdateListElementsNavigation();
            }
        }

        /// <summary>
        /// Links active entries into a vertical loop. With three entries, up from the first goes to
        /// the third, and down from the third goes to the first; a single entry points to itself.
        /// Left and right are copied from the helper's navigation, so every entry leaves the list
        /// the same way.
        /// </summary>
        private void UpdateListElementsNavigation()
        {
            List<GUIRecipeMenuSelectedRecipe> activeRecipes = CurrentlySelectedRecipes.Where(x => x.IsActive).ToList();
            for (var index = 0; index < activeRecipes.Count; index++)
            {
                activeRecipes[index].NavigationSelectable.navigation =
                    new UnityEngine.UI.Navigation
                    {
                        mode = Navigation.Mode.Explicit,
                        selectOnUp = index > 0 ? activeRecipes[index - 1].NavigationSelectable : activeRecipes[activeRecipes.Count - 1].NavigationSelectable,
                        selectOnDown = index + 1 < activeRecipes.Count ? activeRecipes[index + 1].NavigationSelectable : activeRecipes[0].NavigationSelectable,
                        selectOnLeft = navigationHelper.navigation.selectOnLeft,
                        selectOnRight = navigationHelper.navigation.selectOnRight
                    };
            }
        }

        private void RecipesChanged(Recipe recipe)
        {
            if (recipe == null)
            {
                return;
            }

            // During the tutorial, the first change to an empty menu flags the waiting tutorial
            // step. The check runs before the toggle, while the count is still zero.
            if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me.Active && NumberOfCurrentlySelectedRecipes == 0)
            {
                var awaitAddingRecipeToMenu = FindObjectOfType<AwaitAddingRecipeToMenu>();
                if (awaitAddingRecipeToMenu != null)
                {
                    awaitAddingRecipeToMenu.added = true;
                }
            }

            // A recipe that is already active is treated as a removal, so the same call both adds
            // and removes.
            var isNew = !ContainsRecipe(recipe.ID);

            if (isNew)
            {
                AddRecipeToList(recipe);
            }
            else
            {
                RemoveRecipeFromList(recipe);
            }

            dishAmountData.text = GetDishCountRequirementString();
            SetRequirementTextStyle(dishAmountData, dishAmountTick, NumberOfCurrentlySelectedRecipes < minDishesRequiredInMenu);
            // Workload is updated last so the MenuWorkloadChanged notification sees the new dish
            // count as well. For example, adding a recipe of intensity 3 to a workload of 6 gives
            // 9, and removing it gives 6 again.
            CurrentWorkload += isNew ? recipe.WorkloadIntensity : -recipe.WorkloadIntensity;
        }

        /// <summary>
        /// Returns the IDs of active entries in list order, which is the order in which they were
        /// added.
        /// </summary>
        public List<int> GetMenu()
        {
            List<int> result = new List<int>();
            foreach (var selectedRecipe in currentlySelectedRecipes)
            {
                if (selectedRecipe.IsActive)
                {
                    result.Add(selectedRecipe.RecipeID);
                }
            }

            return result;
        }

        /// <summary>
        /// Callers pass true while the value is still below its minimum, so the inactive checkmark
        /// shows until the requirement is reached.
        /// </summary>
        private void SetRequirementTextStyle(TMP_Text text, Image image, bool isSatisfied)
        {
            if (isSatisfied)
            {
                image.sprite = inactiveCheckmark;
            }
            else
            {
                image.sprite = activeCheckmark;
            }
        }
    }
}
