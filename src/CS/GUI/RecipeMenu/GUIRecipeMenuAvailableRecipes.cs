/*
 * Builds the grid of recipe buttons on the menu-creation screen and narrows it with three filters:
 * promoted product, recipe-package mode and free-text search. Init spawns one button per base-tier
 * recipe, and does so only once. FillData then binds each button to the current menu service,
 * sorts the list and clears the product filters. Every filter change goes through ApplyNewFilter,
 * which on the next frame recomputes each button's ShouldBeVisible, switches the GameObjects in
 * RefreshButtons and rebuilds activeRecipes. Navigation links for a three-column grid are computed
 * against activeRecipes a short delay after a button is selected, and cleared when it is
 * deselected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.RecipeMenu
{
    public class GUIRecipeMenuAvailableRecipes : MonoBehaviour
    {
        /// <summary>
        /// Prefab instantiated once per recipe in Init; it must carry a RecipeMenuSelectionButton,
        /// because the GetComponent result is used without a null check.
        /// </summary>
        [SerializeField] private GameObject recipeDataTemplate;
        [SerializeField] private Transform contentParent;
        [SerializeField] private GameObject recipeListParent;
        [SerializeField] private ScreenUI.ScreenGUIRecipeInfoWrapper recipeDetailsWrapper;
        
        /// <summary>
        /// Seconds between a button being selected and its navigation links being rebuilt.
        /// </summary>
        [SerializeField] private float navigationDelay = 0.25f;
        [SerializeField] private GameObject filteringGameObject;
        [SerializeField] private RectTransform promotedProductsRect;
        /// <summary>
        /// Anchored Y positions for promotedProductsRect; the upper one is used while disabled, the
        /// lower one when filled or hidden, and the filtering bar is shown only in the lower
        /// position.
        /// </summary>
        [SerializeField] private float upperPositionY;
        [SerializeField] private float lowerPositionY;
        
        [Header("Navigation")]
        [SerializeField] private Selectable selectOnLeft;
        [SerializeField] private Selectable selectOnRight;
        [SerializeField] private Selectable selectOnUp;
        [SerializeField] private Selectable selectOnDown;
        /// <summary>
        /// While active, top-row buttons get no up link to the promoted products.
        /// </summary>
        [SerializeField] private GameObject tutorialBlocker;
        
        [Header("Filtering")]
        [SerializeField] private GameObject filteringInfo;
        [SerializeField] private List<GUIGameModeSelectable> modeFilters = new List<GUIGameModeSelectable>();
        [SerializeField] private TMP_InputField inputField;
        [SerializeField] private Button clearTextButton;
        
        /// <summary>
        /// Indexed by grid column (0 to 2) for up links from the top row; element 0 is also the
        /// fallback selection when no recipe button is active.
        /// </summary>
        [SerializeField] private List<Selectable> promotedProductsSelectables;

        /// <summary>
        /// Every spawned button, in display order after ReorganizeList; filtered-out buttons stay
        /// here but are deactivated.
        /// </summary>
        private readonly List<RecipeMenuSelectionButton> spawnedRecipes = new List<RecipeMenuSelectionButton>();
        /// <summary>
        /// Visible subset; navigation indices are positions in this list, so it must be rebuilt
        /// whenever visibility changes.
        /// </summary>
        private List<RecipeMenuSelectionButton> activeRecipes = new List<RecipeMenuSelectionButton>();
        /// <summary>
        /// Button restored by SelectDefaultButton; FillData resets it to null.
        /// </summary>
        private RecipeMenuSelectionButton lastSelected;

        /// <summary>
        /// Product IDs a recipe must need all of to stay visible; an empty list means no product
        /// filtering.
        /// </summary>
        private List<int> currentProductFilters = new List<int>();
        private string currentSearchValue = String.Empty;
        /// <summary>
        /// One entry per mode filter, keyed by its package; true means that package is shown, and
        /// all false means no mode filtering.
        /// </summary>
        private Dictionary<Recipes.RecipePackage, bool> CurrentModeFilters { get; } = new Dictionary<Recipes.RecipePackage, bool>();
        
        /// <summary>
        /// Static, so it is shared by all instances; it holds the tutorial handler of the first
        /// active child of contentParent.
        /// </summary>
        public static RecipeMenuTutorialButtonInteractabilityHandler ButtonInteractabilityHandler;

        public Action SelectedRecipesChanged;
        public IReadOnlyList<RecipeMenuSelectionButton> SpawnedRecipes => spawnedRecipes;
        public IReadOnlyList<GUIGameModeSelectable> ModeFilters => modeFilters;
        public bool AnyFilterActive => modeFilters.Any(x => x.IsSelected);
        
        private GUISteamGamepadInputHandler gamepadInputHandler;

        /// <summary>
        /// Created and initialised lazily on first access, so OnEnable, Init and OnDestroy can
        /// reach it in any order.
        /// </summary>
        private GUISteamGamepadInputHandler GamepadInputHandler
        {
            get
            {
                if (gamepadInputHandler == null)
                {
                    gamepadInputHandler = new GUISteamGamepadInputHandler();
                    gamepadInputHandler.Init();
                }

                return gamepadInputHandler;
            }
        }

        #region Initialization

        /// <summary>
        /// The handler's Init runs on every call, but buttons are spawned only once; later calls
        /// return as soon as spawnedRecipes is non-empty.
        /// </summary>
        public void Init()
        {
            GamepadInputHandler.Init();
            
            if (spawnedRecipes.Count > 0)
                return;

            
            // Union merges known, locked and upgraded recipes and drops duplicates under default
            // equality, so a recipe in several lists yields one button.
            List<Recipe> filteredRecipes = LanleTix.TemporalSingleton<RecipesManager>
                .Me
                .knownRecipes
                .Union(LanleTix.TemporalSingleton<RecipesManager>.Me.lockedRecipes)
                .Union(LanleTix.TemporalSingleton<RecipesManager>.Me.upgradedRecipes)
                .ToList();

            // Only base-tier recipes get a button, ordered by ascending workload intensity.
            filteredRecipes = filteredRecipes.Where(recipe => recipe.IsBaseTier).ToList();

            filteredRecipes = filteredRecipes
                .OrderBy(recipe => recipe.WorkloadIntensity)
                .ToList();

            int recipeCount = filteredRecipes.Count();
            for (int i = 0; i < recipeCount; i++)
            {
                var recipeData = Instantiate(recipeDataTemplate, contentParent).GetComponent<RecipeMenuSelectionButton>();
                // The first binding has no selection callbacks; FillData rebinds each button with
                // them.
                recipeData.SetData(filteredRecipes[i], null, recipeData.BasicBuyAction, recipeData.BasicUpgradeAction);
                spawnedRecipes.Add(recipeData);
                recipeData.ButtonSelected += RecipeMenuSelectionButton_ButtonSelected;
                recipeData.ButtonDeselected += RecipeMenuSelectionButton_ButtonDeselected;
            }

            UpdateFirstActiveButtonInteractabilityHandler();
        }

        /// <summary>
        /// Adds one dictionary entry per mode filter, so two filters with the same RecipeType would
        /// make Add throw. A click stores that package's new state and reapplies all filters.
        /// </summary>
        private void Start()
        {
            foreach (GUIGameModeSelectable mode in modeFilters)
            {
                CurrentModeFilters.Add(mode.RecipeType, false);
                mode.Clicked += (package, b) =>
                {
                    CurrentModeFilters[package] = b;
                    ApplyNewFilter();
                };
            }

            if (inputField != null)
            {
                inputField.onValueChanged.AddListener(OnSearchValueChanged);
                // Selecting the field opens the gamepad text window; the text returned when it
                // closes is written back by OnGamepadInputReceived.
                inputField.onSelect.AddListener(GamepadInputHandler.OpenWindow);
            }

            if (clearTextButton != null)
            {
                clearTextButton.onClick.AddListener(ClearTextFilter);
            }
        }

        #endregion
        
        private void OnEnable()
        {
            GamepadInputHandler.WindowClosed += OnGamepadInputReceived;
        }

        private void OnGamepadInputReceived(string desiredText)
        {
            // Assigning the text raises onValueChanged, so OnSearchValueChanged stores the value
            // and reapplies the filters.
            inputField.text = desiredText;
        }
        
        private void OnDisable()
        {
            GamepadInputHandler.WindowClosed -= OnGamepadInputReceived;
            
            // While disabled, the promoted products sit in the upper position and the filtering
            // bar is hidden.
            HandleElementsPosition(upper: true);
        }

        private void OnDestroy()
        {
            if (LanleTix.Extensions.IsNotNull(inputField))
            {
                inputField.onValueChanged.RemoveListener(OnSearchValueChanged);
            }

            if (LanleTix.Extensions.IsNotNull(clearTextButton))
            {
                clearTextButton.onClick.RemoveListener(ClearTextFilter);
            }
            
            // If the handler was never created, the getter creates and initialises it just before
            // this Deinit.
            GamepadInputHandler.Deinit();
        }

        /// <summary>
        /// The stored value is cleared directly, so the filter resets even when there is no
        /// inputField to raise onValueChanged.
        /// </summary>
        private void ClearTextFilter()
        {
            currentSearchValue = string.Empty;
            if (inputField != null)
                inputField.text = string.Empty;
            ApplyNewFilter();
        }

        /// <summary>
        /// Rebinds every button with two flags: whether its ID is in AvailableRecipes and whether
        /// it is in LastNonContestMenu. It also attaches the selection callbacks. Then it sorts,
        /// clears the product filters and their highlights, and shows the panel. Mode and search
        /// filters are kept.
        /// </summary>
        public void FillData(global::RecipeMenu.MenuService menuService, Action<Recipe> performOnRecipeSelection)
        {
            List<int> availableRecipesForMenu = menuService.MenuItemsManager.AvailableRecipes;
            List<int> nonContestIDs = menuService.MenuItemsManager.LastNonContestMenu;

            for (int i = 0; i < spawnedRecipes.Count; i++)
            {
                RecipeMenuSelectionButton recipeData = spawnedRecipes[i];
                Recipe baseRecipe = recipeData.Recipe;

                recipeData.SetData(recipeData.Recipe, null, recipeData.BasicBuyAction, recipeData.BasicUpgradeAction,
                    performOnRecipeSelection, () => { SelectedRecipesChanged?.Invoke(); },
                    availableRecipesForMenu.Contains(baseRecipe.ID),
                    nonContestIDs.Contains(baseRecipe.ID));
            }

            ReorganizeList();

            currentProductFilters = new List<int>();
            foreach (var group in GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView
                         .PromotedProductsInfoGroups)
            {
                group.SetFilterValue(false);
            }

            // Assigns the same list instance rather than a copy; the next filter pass replaces it
            // with a new list.
            activeRecipes = spawnedRecipes;
            UpdateFirstActiveButtonInteractabilityHandler();

            recipeDetailsWrapper.Hide();
            HandleElementsPosition(upper: false);
            gameObject.SetActive(true);
            lastSelected = null;
        }

        /// <summary>
        /// Runs one frame later. Order matters: the product pass can set ShouldBeVisible true or
        /// false, while the name and mode pass can only clear it, so it must come second.
        /// RefreshButtons then applies the result.
        /// </summary>
        private void ApplyNewFilter()
        {
            Game.Coroutines.StartWaitForNextFrame(() =>
            {
                TryFilterByProduct();

                TryFilterByNameAndMode();

                RefreshButtons();

                activeRecipes = spawnedRecipes.Where(x => x.gameObject.activeSelf).ToList();

                GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.OnSelectableRecipesChanged();
            });
        }

        /// <summary>
        /// With product filters set, a recipe stays visible only if its template needs every
        /// filtered ID. Example: filters {3, 7} and needed {3, 5}: 3 matches and sets visible, then
        /// 7 fails, so it is set hidden and the loop breaks.
        /// </summary>
        private void TryFilterByProduct()
        {
            if (CheckFilterRemoved())
                return;

            foreach (RecipeMenuSelectionButton visibleRecipe in spawnedRecipes)
            {
                Recipe recipeTemplate =
                    LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(visibleRecipe.Recipe.ID);
                foreach (int productId in currentProductFilters)
                {
                    if (!recipeTemplate.GetRecipeNeededProducts().Contains(productId))
                    {
                        visibleRecipe.ShouldBeVisible = false;
                        break;
                    }

                    visibleRecipe.ShouldBeVisible = true;
                }
            }
        }

        /// <summary>
        /// Hides a recipe unless both checks pass: its package is among the chosen modes (or no
        /// mode is chosen), and it matches every search key. It never sets a recipe visible.
        /// </summary>
        private void TryFilterByNameAndMode()
        {
            List<Recipes.RecipePackage> shownPackages = new List<Recipes.RecipePackage>();
            foreach (var filter in CurrentModeFilters)
            {
                if (filter.Value == true)
                    shownPackages.Add(filter.Key);
            }

            foreach (RecipeMenuSelectionButton visibleRecipe in spawnedRecipes)
            {
                var packageCheck = shownPackages.Contains(visibleRecipe.Recipe.RecipePackageType)
                    || CurrentModeFilters.None(x => x.Value == true);

                // The search keys are recomputed for each recipe.
                var searchCheck = DoesElementMatchSearch(visibleRecipe.Recipe, GetSearchKeys());

                if (!(packageCheck && searchCheck))
                    visibleRecipe.ShouldBeVisible = false;
            }
        }

        /// <summary>
        /// Splits on single spaces, removes empty or whitespace pieces (i-- rechecks the element
        /// that shifted into slot i) and lowercases the rest. Example: " Soup  Beef" gives ["soup",
        /// "beef"].
        /// </summary>
        private List<string> GetSearchKeys()
        {
            List<string> outKeys = new List<string>(currentSearchValue.Split(' '));

            for (int i = 0; i < outKeys.Count; i++)
            {
                if (String.IsNullOrWhiteSpace(outKeys[i]))
                {
                    outKeys.RemoveAt(i);
                    i--;
                }
                else
                {
                    outKeys[i] = outKeys[i].ToLowerInvariant();
                }
            }

            return outKeys;
        }

        /// <summary>
        /// Every key must appear in the lowercased localized recipe name or in some needed
        /// product's localized group name. No keys matches every recipe.
        /// </summary>
        private bool DoesElementMatchSearch(Recipe targetRecipe, IReadOnlyList<string> searchKeys)
        {
            if (searchKeys.Count() == 0)
            {
                return true;
            }

            foreach (var key in searchKeys)
            {
                var nameContainsKey = Localization.Get(targetRecipe).ToLowerInvariant().Contains(key);
                var anyProductContainsKey = AnyTranslatedNeededProductContainsString(targetRecipe, key);
                
                if (!nameContainsKey && !anyProductContainsKey)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Each needed product ID is mapped to its product group, localized and lowercased before
        /// the substring test.
        /// </summary>
        private bool AnyTranslatedNeededProductContainsString(Recipe targetRecipe, string searchKey)
        {
            var neededProducts = targetRecipe.GetRecipeNeededProducts();
            var lowerCaseTranslatedProducts = new List<string>();

            foreach (var product in neededProducts)
            {
                var localizedProduct = Localization.Get(LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(product));
                lowerCaseTranslatedProducts.Add(localizedProduct.ToLowerInvariant());
            }

            foreach (var lowerCaseTranslatedProduct in lowerCaseTranslatedProducts)
            {
                if (lowerCaseTranslatedProduct.Contains(searchKey))
                    return true;
            }
            
            return false;
        }

        private void OnSearchValueChanged(string newValue)
        {
            currentSearchValue = newValue;
            ApplyNewFilter();
        }

        /// <summary>
        /// Clears both the mode buttons' own state and every dictionary entry. The keys are copied
        /// first, so the dictionary is not modified while its key collection is being enumerated.
        /// </summary>
        public void ResetModeFilters()
        {
            foreach (var mode in modeFilters)
            {
                mode.ResetValues();
            }

            foreach (var key in new List<Recipes.RecipePackage>(CurrentModeFilters.Keys))
            {
                CurrentModeFilters[key] = false;
            }

            ApplyNewFilter();
        }

        /// <summary>
        /// Toggles the product's ID in the filter list together with its highlight; a null product
        /// toggles nothing but still reapplies the filters.
        /// </summary>
        public void ApplyProductFilter(RecipeMenuPromotedProduct filteringProduct)
        {
            if (filteringProduct != null)
            {
                if (currentProductFilters.Contains(filteringProduct.ProductID))
                {
                    filteringProduct.SetFilterValue(false);
                    currentProductFilters.Remove(filteringProduct.ProductID);
                }
                else
                {
                    filteringProduct.SetFilterValue(true);
                    currentProductFilters.Add(filteringProduct.ProductID);
                }
            }

            ApplyNewFilter();
        }

        /// <summary>
        /// With no product filters, every button is marked visible so the name and mode pass starts
        /// clean; returning true makes TryFilterByProduct skip its own loop.
        /// </summary>
        private bool CheckFilterRemoved()
        {
            if (currentProductFilters.Count == 0)
            {
                foreach (RecipeMenuSelectionButton recipeButton in spawnedRecipes)
                {
                    recipeButton.ShouldBeVisible = true;
                }

                UpdateFirstActiveButtonInteractabilityHandler();
                GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.OnSelectableRecipesChanged();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans children in sibling order and keeps the handler of the first active child that has
        /// one. If active children exist but none has a handler, the field ends null; if no child
        /// is active, it keeps its old value.
        /// </summary>
        private void UpdateFirstActiveButtonInteractabilityHandler()
        {
            for (int i = 0; i < contentParent.childCount; i++)
            {
                if (contentParent.GetChild(i).gameObject.activeInHierarchy)
                {
                    ButtonInteractabilityHandler = contentParent.GetChild(i)
                        .GetComponentInChildren<RecipeMenuTutorialButtonInteractabilityHandler>(true);
                    if (ButtonInteractabilityHandler != null)
                        break;
                }
            }
        }

        /// <summary>
        /// Only acts under joystick control. It restores lastSelected if that button is still
        /// active; otherwise it selects the first active button, or the first promoted product when
        /// no button is active.
        /// </summary>
        public void SelectDefaultButton()
        {
            if (!Game.Input.JoystickControl)
                return;

            if (lastSelected != null && lastSelected.gameObject.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(lastSelected.gameObject);
                
                // Navigation is rebuilt only when the button is in activeRecipes, because
                // SetNavigationForButton works by position in that list; otherwise selection falls
                // through to the first active button.
                if (activeRecipes.IndexOf(lastSelected) >= 0)
                {
                    SetNavigationForButton(activeRecipes, lastSelected);
                    return;
                }
            }
            
            RecipeMenuSelectionButton recipeButton = spawnedRecipes.FirstOrDefault(x => x.gameObject.activeSelf);

            if (recipeButton != null && recipeButton.gameObject.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(recipeButton.gameObject);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(promotedProductsSelectables[0].gameObject);
            }
        }

        /// <summary>
        /// After sorting, the sibling order is matched to the list order so the layout follows the
        /// sort.
        /// </summary>
        private void ReorganizeList()
        {
            spawnedRecipes.Sort(CompareRecipeButtons);
            for (int i = 0; i < spawnedRecipes.Count; i++)
            {
                spawnedRecipes[i].transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Applies ShouldBeVisible to the GameObjects, shows filteringInfo while any button is
        /// hidden, rebuilds activeRecipes and reselects a default.
        /// </summary>
        public void RefreshButtons()
        {
            foreach (var recipe in SpawnedRecipes)
            {
                recipe.gameObject.SetActive(recipe.ShouldBeVisible);
            }

            if (SpawnedRecipes.Any(x => x.ShouldBeVisible == false))
            {
                filteringInfo.SetActive(true);
            }
            else
            {
                filteringInfo.SetActive(false);
            }

            activeRecipes = spawnedRecipes.Where(x => x.gameObject.activeSelf).ToList();
            SelectDefaultButton();
        }

        public void RefreshButtonsInfo()
        {
            foreach (RecipeMenuSelectionButton recipeButton in spawnedRecipes)
            {
                if (recipeButton.gameObject.activeSelf)
                {
                    recipeButton.RefreshButton();
                }
            }
        }

        /// <summary>
        /// Buttons selected for the menu come first, then available ones, then the rest, each group
        /// by ascending WorkloadIntensity. Example: unselected available (2), selected (5),
        /// unavailable (1) sort as selected, available, unavailable.
        /// </summary>
        private int CompareRecipeButtons(RecipeMenuSelectionButton a,
            RecipeMenuSelectionButton b)
        {
            if (a.IsSelectedForMenu && !b.IsSelectedForMenu)
                return -1;
            if (!a.IsSelectedForMenu && b.IsSelectedForMenu)
                return 1;
            if (a.IsSelectedForMenu && b.IsSelectedForMenu)
                return (a.Recipe.WorkloadIntensity).CompareTo(b.Recipe.WorkloadIntensity);

            if (a.IsAvailableForMenu && !b.IsAvailableForMenu)
                return -1;
            if (!a.IsAvailableForMenu && b.IsAvailableForMenu)
                return 1;

            return (a.Recipe.WorkloadIntensity).CompareTo(b.Recipe.WorkloadIntensity);
        }

        public void HandleRecipeDetailsViewClosed()
        {
            recipeListParent.SetActive(true);
            contentParent.gameObject.SetActive(true);
            Hide();
        }

        /// <summary>
        /// Marks every button visible without switching GameObjects; the change takes effect at the
        /// next RefreshButtons.
        /// </summary>
        public void Hide()
        {
            recipeDetailsWrapper.Hide();
            HandleElementsPosition(upper: false);
            foreach (RecipeMenuSelectionButton recipeSelectionButton in SpawnedRecipes)
            {
                recipeSelectionButton.ShouldBeVisible = true;
            }
        }

        /// <summary>
        /// Calls SelectedRecipeForMenu on the matching button; if no button has that ID,
        /// FirstOrDefault returns null and the call throws.
        /// </summary>
        public void RemoveRecipe(int recipeID)
        {
            spawnedRecipes.FirstOrDefault(x => x.Recipe.ID == recipeID).SelectedRecipeForMenu();
        }

        /// <summary>
        /// Treats the list as a grid with three columns: row i/3, column i%3. Down goes to i+3;
        /// past the end it steps back within the next row to that row's last button. Example: 7
        /// buttons, index 5: tries 8 and 7, then takes 6. If that row is empty (9 reached with 8
        /// buttons), it wraps to button 0.
        /// </summary>
        private void SetNavigationForButton(List<RecipeMenuSelectionButton> recipeButtons, RecipeMenuSelectionButton button)
        {
            int buttonIndex = recipeButtons.IndexOf(button);
            Selectable up = null; //default: none
            Selectable down = recipeButtons[0].Selectable; //default: loop top
            Selectable left;
            Selectable right;
            
            //UP OPTIONS
            if (buttonIndex < 3) // top row
            {
                // A top-row button's up link goes to the promoted product in the same column,
                // unless the tutorial blocker is showing.
                if (!tutorialBlocker.activeSelf)
                    up = promotedProductsSelectables[buttonIndex];
            }
            else
            {
                up = recipeButtons[buttonIndex - 3].Selectable;
            }
            
            //DOWN OPTIONS
            int concernedButtonIndex = buttonIndex + 3;
            while (true)
            {
                if (concernedButtonIndex < recipeButtons.Count)
                {
                    down = recipeButtons[concernedButtonIndex].Selectable;
                    break;
                }

                if (concernedButtonIndex % 3 == 0) //completely cutoff from rest of buttons; default: loop top
                    break;

                concernedButtonIndex--;
            }

            //SIDE ARROW OPTIONS
            left = (buttonIndex % 3) == 0 ? selectOnLeft : recipeButtons[buttonIndex - 1].Selectable;
            // The right edge is column 2 or the last button in the list.
            right = (buttonIndex % 3) == 2 || (buttonIndex + 1) >= recipeButtons.Count ? selectOnRight : recipeButtons[buttonIndex + 1].Selectable;

            recipeButtons[buttonIndex].SetupNavigation(up, down, left, right);
        }

        #region Helpers

        private void HandleElementsPosition(bool upper)
        {
            promotedProductsRect.anchoredPosition = new Vector2(promotedProductsRect.anchoredPosition.x,
                upper ? upperPositionY : lowerPositionY);
            filteringGameObject.SetActive(!upper);
        }

        /// <summary>
        /// Clears the links so a deselected button keeps no stale navigation.
        /// </summary>
        private void RecipeMenuSelectionButton_ButtonDeselected(RecipeMenuSelectionButton button)
        {
            button.SetupNavigation(null, null, null, null);
        }

        /// <summary>
        /// The lambda reads activeRecipes when the delay completes, so a filter change during the
        /// delay is taken into account.
        /// </summary>
        private void RecipeMenuSelectionButton_ButtonSelected(RecipeMenuSelectionButton button)
        {
            lastSelected = button;
            DOTween.Sequence()
                .AppendInterval(navigationDelay)
                .OnComplete(() => { SetNavigationForButton(activeRecipes, button); });
        }

        #endregion
    }
}
