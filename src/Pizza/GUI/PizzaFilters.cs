/*
 * Drives a pizza filter panel made of dough and sauce dropdowns, per-category ingredient lists and
 * a search field; the panel is shown or hidden by enabling its Canvas. Awake and Show fetch the
 * known and usable dough and sauce recipe IDs from PizzaService and append any missing dropdown
 * options. They also build the ingredient lists from products that PizzaProductsManager reports as
 * available. Typing in the search field, directly or through the gamepad text window, re-filters
 * each category list. Applying turns the dropdown choices and ticked ingredients into a
 * PizzaFilter, or null when nothing is chosen, and passes it to OnFiltersSelected; resetting
 * clears everything and reports null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CS.GUI;
using DG.Tweening;
using Pizza.GUI.PhoneUI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pizza.GUI
{
    public class PizzaFilters : MonoBehaviour
    {
        /// <summary>
        /// Localization key for option 0 of the sauce dropdown, the entry that applies no sauce
        /// filter.
        /// </summary>
        private const string ALL_SAUCES_LOC_ID = "dlc_pizza_all_sauces";
        private const string ALL_DOUGHS_LOC_ID = "dlc_pizza_all_doughs";
        private const string SEARCH_FIELD_LABEL = "lb_search";

        /// <summary>
        /// Receives the chosen filter, or null when no dough, sauce or ingredient is selected and
        /// after a reset.
        /// </summary>
        public System.Action<PizzaFilter> OnFiltersSelected;

        /// <summary>
        /// This will be called after the filters are applied.
        /// If you want to call any action ONLY after the filters are applied,
        /// use AfterApplyFilterCallback
        /// </summary>
        public System.Action AfterApplyFilterCallback;
        /// <summary>
        /// Raised by RemoveAllFilters after OnFiltersSelected has been given null.
        /// </summary>
        public System.Action OnFiltersReset;
        /// <summary>
        /// Raised by Hide after the canvas is disabled and before any open dropdown list is closed.
        /// </summary>
        public System.Action OnWindowClose;

        [SerializeField] private Button applyButton;
        [SerializeField] private Button resetButton;
        [SerializeField] private TMP_InputField searchField;
        [SerializeField] private Button clearSearchFieldButton;

        /// <summary>
        /// One element per product category; InitializeIngredients pairs entry i with category i,
        /// so the list needs at least as many entries as there are pizza categories.
        /// </summary>
        [SerializeField] private List<PizzaFiltersContentElement> ingredientsContents;
        [SerializeField] private GUIJoystickScrollViewUpdater joystickScrollViewUpdater;

        [Header("Dropdowns")]
        [SerializeField] private TMP_Dropdown saucesDropdown;
        [SerializeField] private TMP_Dropdown doughsDropdown;
        
        [SerializeField] private Sprite defaultSauceSprite;
        [SerializeField] private Sprite defaultDoughSprite;
        
        [SerializeField] private Button saucesDropdownShowButton;
        [SerializeField] private Button doughsDropdownShowButton;
        
        private PizzaRecipeBase activeDoughRecipe;
        private PizzaRecipeBase activeSauceRecipe;

        /// <summary>
        /// Recipe IDs in dropdown order: option i, for i of 1 or more, maps to entry i - 1, because
        /// option 0 is the 'all' entry.
        /// </summary>
        private List<int> usableDoughRecipes = new List<int>();
        private List<int> usableSauceRecipes = new List<int>();
        /// <summary>
        /// Ingredient elements whose GameObjects were active when the panel was last shown; they
        /// are fed to the joystick scroll updater each frame.
        /// </summary>
        private List<IngredientFilterElement> activeIngredientElements = new List<IngredientFilterElement>();
        
        private global::Configuration.Configurations configurations;
        /// <summary>
        /// Last non-null filter built by ApplyFilters; a reset or an empty apply leaves it
        /// unchanged.
        /// </summary>
        private PizzaFilter currentFilter;
        private Canvas myCanvas;
        private Selectable searchFieldSelectable;
        private GUISteamGamepadInputHandler gamepadInputHandler;
        /// <summary>
        /// Open state is just whether the Canvas component is enabled.
        /// </summary>
        public bool IsOpen => MyCanvas.enabled;
        /// <summary>
        /// First category element whose redirect target exists and is active in the hierarchy, or
        /// null when none qualifies; it is recomputed on every read.
        /// </summary>
        public PizzaFiltersContentElement FirstEligibleSelectTarget => ingredientsContents.FirstOrDefault
        (
            x => x.SelectRedirector?.RedirectionTarget != null && x.SelectRedirector.RedirectionTarget.activeInHierarchy
        );

        /// <summary>
        /// Caches the Canvas on first use; Unity's overloaded bool check also fetches it again if
        /// the cached one was destroyed.
        /// </summary>
        private Canvas MyCanvas => myCanvas ? myCanvas : myCanvas = GetComponent<Canvas>();
        private GUISteamGamepadInputHandler GamepadInputHandler
        {
            get
            {
                // The handler is created and initialised on first access, so any member that
                // reaches it gets one that has been through Init.
                if (gamepadInputHandler == null)
                {
                    gamepadInputHandler = new GUISteamGamepadInputHandler();
                    gamepadInputHandler.Init();
                }
                
                return gamepadInputHandler;
            }
        }

        private void Awake()
        {
            GamepadInputHandler.Init();
            
            searchFieldSelectable = searchField.GetComponent<Selectable>();
            
            configurations = Game.Configurations;
            // Drops any listeners assigned in the Inspector, so only AdjustIngredientFilters,
            // added next, reacts to text changes.
            searchField.onValueChanged.RemoveAllListeners();

            AddListeners();
            Localization.OnLanguageChange += LocalizationOnLanguageChange;
            Game.Input.OnControllerChanged += InputOnOnControllerChanged;

            // Recipe lists are fetched only when the service and both its recipe manager and
            // player stats exist; otherwise they stay empty and the population calls below return
            // early.
            if (Game.Services.TryGetService(out PizzaService pizzaService)
                && pizzaService.RecipesManager != null
                && pizzaService.PlayerStats != null)
            {
                usableDoughRecipes = pizzaService.RecipesManager.GetKnownAndUsableDoughRecipes();
                usableSauceRecipes = pizzaService.RecipesManager.GetKnownAndUsableSauceRecipes();
            }
            
            TryPopulateSaucesDropdown();
            TryPopulateDoughsDropdown();

            InitializeIngredients();
            LocalizeSearchFieldLabel();
        }

        private void Start()
        {
            // Start runs after this object's Awake, so redirections are set once the ingredient
            // lists have been built.
            foreach (PizzaFiltersContentElement pizzaFiltersContentElement in ingredientsContents)
            {
                pizzaFiltersContentElement.SetRedirection();
            }
        }

        private void InputOnOnControllerChanged(ControllerType obj)
        {
            // A controller switch re-selects the sauces dropdown, but only while joystick control
            // is active and the panel is open.
            TrySelectDefaultNavigationTarget();
        }

        private void OnDestroy()
        {
            RemoveButtonListeners();
            GamepadInputHandler.Deinit();
            Localization.OnLanguageChange -= LocalizationOnLanguageChange;
            Game.Input.OnControllerChanged -= InputOnOnControllerChanged;
        }

        private void Update()
        {
            TryHandleGamepadInput();
        }

        /// <summary>
        /// Per-frame gamepad handling that is skipped unless joystick control is active and the
        /// panel is open. The button checks are independent, so several can fire in one frame.
        /// </summary>
        private void TryHandleGamepadInput()
        {
            if (!Game.Input.JoystickControl)
            {
                return;
            }

            if (!IsOpen)
            {
                return;
            }

            // Menu clears the search text the same way an empty gamepad text entry does.
            if (Game.Input.Menu.GetButtonDown())
            {
                OnGamepadInputReceived(string.Empty);
            }

            if (Game.Input.UICancel2.GetButtonDown())
            {
                // The reset is deferred one frame through Game.Coroutines instead of running at
                // once.
                Game.Coroutines.StartWaitForNextFrame(RemoveAllFilters);
            }

            if (Game.Input.UIAccept2.GetButtonDown())
            {
                ApplyFilters();
            }

            if (Game.Input.UICancel.GetButtonDown())
            {
                Hide();
            }

            // Keeps the search field's Down navigation aimed at the first visible category,
            // because the visible set changes as the search text filters the lists.
            if (FirstEligibleSelectTarget != null && FirstEligibleSelectTarget.SelectRedirector != null)
            {
                Navigation nav = searchFieldSelectable.navigation;
                nav.selectOnDown = FirstEligibleSelectTarget.SelectRedirector;
                searchFieldSelectable.navigation = nav;
            }
            
            joystickScrollViewUpdater.Update(activeIngredientElements.Select(x => x.gameObject));
        }

        /// <summary>
        /// Re-syncs dropdowns and ingredient lists on every opening, so recipes or products that
        /// became usable since Awake are picked up. Each call adds one more onSelect listener and
        /// WindowClosed handler, and Hide removes one of each.
        /// </summary>
        public void Show()
        {
            MyCanvas.enabled = true;
            searchField.onSelect.AddListener(GamepadInputHandler.OpenWindow);
            GamepadInputHandler.WindowClosed += OnGamepadInputReceived;
            
            TryPopulateDoughsDropdown();
            TryPopulateSaucesDropdown();
            InitializeIngredients();
            // Must follow InitializeIngredients so the active set reflects the rebuilt lists.
            GatherActiveElements();

            TrySelectDefaultNavigationTarget();
        }

        private void GatherActiveElements()
        {
            activeIngredientElements.Clear();
            foreach (PizzaFiltersContentElement pizzaFiltersContentElement in ingredientsContents)
            {
                // activeSelf checks only the element itself, not its parents.
                activeIngredientElements.AddRange(pizzaFiltersContentElement.IngredientFilterElements.FindAll(
                    x => x.gameObject.activeSelf
                ));
            }
        }
        
        private void TrySelectDefaultNavigationTarget()
        {
            if (Game.Input.JoystickControl && IsOpen)
            {
                EventSystem.current.SetSelectedGameObject(saucesDropdown.gameObject);
            }
        }

        public void Hide()
        {
            MyCanvas.enabled = false;
            OnWindowClose?.Invoke();
            
            if (doughsDropdown.IsExpanded)
                doughsDropdown.Hide();
            if (saucesDropdown.IsExpanded)
                saucesDropdown.Hide();

            // Undoes the subscriptions made in Show.
            searchField.onSelect.RemoveListener(GamepadInputHandler.OpenWindow);
            GamepadInputHandler.WindowClosed -= OnGamepadInputReceived;
        }

        /// <summary>
        /// Only texts are refreshed; the option lists themselves are not rebuilt.
        /// </summary>
        private void LocalizationOnLanguageChange(string s)
        {
            LocalizeDoughDropdownOptions();
            LocalizeSauceDropdownOptions();
            LocalizeSearchFieldLabel();
        }

        /// <summary>
        /// Each category filters its own elements by the text, then refreshes its navigation
        /// redirection to match what is now visible.
        /// </summary>
        private void AdjustIngredientFilters(string enteredText)
        {
            foreach (PizzaFiltersContentElement pizzaFiltersContentElement in ingredientsContents)
            {
                pizzaFiltersContentElement.EnableSuitableIngredients(enteredText);
                pizzaFiltersContentElement.SetRedirection();
            }
        }

        /// <summary>
        /// Counterpart of RemoveButtonListeners, which runs in OnDestroy.
        /// </summary>
        private void AddListeners()
        {
            searchField.onValueChanged.AddListener(AdjustIngredientFilters);
            saucesDropdownShowButton.onClick.AddListener(() => saucesDropdown.Show());
            doughsDropdownShowButton.onClick.AddListener(() => doughsDropdown.Show());
            
            applyButton.onClick.AddListener(ApplyFilters);
            resetButton.onClick.AddListener(RemoveAllFilters);
            clearSearchFieldButton.onClick.AddListener(ClearSearchField);
            
        }

        private void RemoveButtonListeners()
        {
            searchField.onValueChanged.RemoveListener(AdjustIngredientFilters);
            
            saucesDropdownShowButton.onClick.RemoveAllListeners();
            doughsDropdownShowButton.onClick.RemoveAllListeners();
            
            applyButton.onClick.RemoveAllListeners();
            resetButton.onClick.RemoveAllListeners();
            clearSearchFieldButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Assigning the text raises onValueChanged, so AdjustIngredientFilters filters the lists
        /// before anything else here runs. Empty text ends the method there. Otherwise, one frame
        /// later, focus goes to the first visible category's redirect target, looked up again at
        /// that moment, or to the doughs dropdown when there was none.
        /// </summary>
        private void OnGamepadInputReceived(string desiredText)
        {
            searchField.text = desiredText;

            if (desiredText == string.Empty)
            {
                return;
            }

            if (FirstEligibleSelectTarget?.SelectRedirector?.RedirectionTarget != null)
            {
                Game.Coroutines.StartWaitForNextFrame(() =>
                {
                    EventSystem.current.SetSelectedGameObject(
                        FirstEligibleSelectTarget?.SelectRedirector?.RedirectionTarget);
                });
            }
            else
            {
                Game.Coroutines.StartWaitForNextFrame(() =>
                {
                    EventSystem.current.SetSelectedGameObject(doughsDropdown.gameObject);
                });
            }
        }

        private void ApplyFilters()
        {
            PizzaRecipeBase activeDoughFilter = GetActiveDoughFilter();
            PizzaRecipeBase activeSauceFilter = GetActiveSauceFilter();
            List<int> activeIngredientElements = GetAllActiveIngredientElements();
            
            // Example: dough option 0, sauce option 0 and no ticked ingredients give a null filter
            // instead of an empty PizzaFilter, so listeners see null both here and after a reset.
            bool not_filtering = activeDoughFilter == null && activeSauceFilter == null && activeIngredientElements.Count == 0;

            if (not_filtering)
            {
                OnFiltersSelected?.Invoke(null);
            }
            else
            {
                currentFilter = new PizzaFilter(activeDoughFilter, activeSauceFilter, activeIngredientElements);
                OnFiltersSelected?.Invoke(currentFilter);
            }

            // Fires after OnFiltersSelected in both branches.
            AfterApplyFilterCallback?.Invoke();
        }

        private List<int> GetAllActiveIngredientElements()
        {
            List<int> finalList = new List<int>();
            // The sliced product collection is handed to each category, which returns the IDs of
            // its selected ingredients; results are joined in category order.
            ReadOnlyCollection<SlicedProductDefinition> slicedProducts = configurations.Pizza.SlicedProducts.ReadOnlySlicedProductsCollection;

            foreach (PizzaFiltersContentElement pizzaFiltersContentElement in ingredientsContents)
            {
                finalList.AddRange(pizzaFiltersContentElement.GetCategoryActiveIngredients(slicedProducts));
            }

            return finalList;
        }

        private PizzaRecipeBase GetActiveSauceFilter()
        {

            // Option 0 is 'all sauces', so value 0 gives -1 and no filter, while value 3 reads
            // usableSauceRecipes[2].
            int index = saucesDropdown.value - 1;

            if (index >= 0)
            {
                int recipeID = usableSauceRecipes[index];
                return configurations.Pizza.Recipes.GetRecipe(recipeID, PizzaRecipeType.SauceRecipe);
            }

            return null;
        }

        private PizzaRecipeBase GetActiveDoughFilter()
        {
            // Same offset as the sauce dropdown: value 1 maps to usableDoughRecipes[0].
            int index = doughsDropdown.value - 1;

            if (index >= 0)
            {
                int recipeID = usableDoughRecipes[index];
                return configurations.Pizza.Recipes.GetRecipe(recipeID, PizzaRecipeType.DoughRecipe);
            }

            return null;
        }

        public void RemoveAllFilters()
        {
            foreach (PizzaFiltersContentElement pizzaFiltersContentElement in ingredientsContents)
            {
                pizzaFiltersContentElement.DeselectAllIngredients();
            }

            // Option 0 is the 'all' entry, so these lines clear the dough and sauce choices.
            doughsDropdown.value = 0;
            saucesDropdown.value = 0;
            ClearSearchField();
            
            // Listeners are told there is no filter without ApplyFilters being called.
            OnFiltersSelected?.Invoke(null);
            OnFiltersReset?.Invoke();
        }

        

        private void ClearSearchField()
        {
            searchField.text = string.Empty;
            // The direct call refreshes the lists even if assigning the same empty text raises no
            // onValueChanged.
            AdjustIngredientFilters(searchField.text);
        }

        private void InitializeIngredients()
        {
            // Pizza categories are fetched by content ID, and their order must match
            // ingredientsContents.
            List<ProductsCategory> categories = configurations.Common.Products.GetProductsCategoriesByContentID("pizza");
            List<SlicedProductDefinition> slicedProductDefinitions = configurations.Pizza.SlicedProducts.ReadOnlySlicedProductsCollection.ToList();

            List<int> availableProductsIdsFromPizzaService = PizzaProductsManager.Me.GetAvailableAndUsableProductsIDs();
            // Iterates backwards so a removal doesn't shift entries still to be checked; keeps
            // only products whose ProductID is in the available and usable list.
            for (int i = slicedProductDefinitions.Count - 1; i >= 0; i--)
            {
                if (!availableProductsIdsFromPizzaService.Contains(slicedProductDefinitions[i].ProductID))
                    slicedProductDefinitions.Remove(slicedProductDefinitions[i]);
            }

            List<SlicedProductDefinition> spdForThisCategory = new List<SlicedProductDefinition>();
            for (int i = 0; i < categories.Count; i++)
            {
                ProductsCategory category = categories[i];
                
                spdForThisCategory.Clear();
                // A product belongs to a category when any of its sliced-product entries has a
                // ProductID in that category.
                spdForThisCategory = slicedProductDefinitions.Where(x => x.SlicedProductData.Any(slicedProductData => category.ProductsIDs.Contains(slicedProductData.ProductID))).ToList();
                // Rebuilds only when the count differs: a category with 4 matches and 4 existing
                // elements is left untouched, even if the matching products are different ones.
                if (spdForThisCategory.Count != ingredientsContents[i].IngredientFilterElements.Count)
                    ingredientsContents[i].SetData(category.ProductLocalizationKey, spdForThisCategory);
            }
        }

        /// <summary>
        /// Option 0 gets the 'all doughs' text, and option i gets the name of recipe
        /// usableDoughRecipes[i - 1]. The caption is set separately because it holds its own copy
        /// of the selected option's text.
        /// </summary>
        private void LocalizeDoughDropdownOptions()
        {
            for (int i = 0; i < doughsDropdown.options.Count; i++)
            {
                if (i == 0)
                {
                    doughsDropdown.options[i].text = Localization.Get(ALL_DOUGHS_LOC_ID);
                    continue;
                }

                PizzaRecipeBase recipe = configurations.Pizza.Recipes.GetRecipe(usableDoughRecipes[i - 1], PizzaRecipeType.DoughRecipe);
                doughsDropdown.options[i].text = Localization.Get(recipe.RecipeNameLocID);
            }

            doughsDropdown.captionText.text = doughsDropdown.options[doughsDropdown.value].text;
        }

        /// <summary>
        /// Same mapping as the dough version, applied to sauces.
        /// </summary>
        private void LocalizeSauceDropdownOptions()
        {
            for (int i = 0; i < saucesDropdown.options.Count; i++)
            {
                if (i == 0)
                {
                    saucesDropdown.options[i].text = Localization.Get(ALL_SAUCES_LOC_ID);
                    continue;
                }

                PizzaRecipeBase recipe = configurations.Pizza.Recipes.GetRecipe(usableSauceRecipes[i - 1], PizzaRecipeType.SauceRecipe);
                saucesDropdown.options[i].text = Localization.Get(recipe.RecipeNameLocID);
            }

            saucesDropdown.captionText.text = saucesDropdown.options[saucesDropdown.value].text;
        }

        /// <summary>
        /// Refreshes usableSauceRecipes and appends options only for recipes beyond those already
        /// listed; existing options are not removed or reordered here.
        /// </summary>
        private void TryPopulateSaucesDropdown()
        {
            if (!Game.Services.TryGetService(out PizzaService pizzaService)
                || pizzaService.RecipesManager == null
                || pizzaService.PlayerStats == null)
            {
                return;
            }

            usableSauceRecipes = pizzaService.RecipesManager.GetKnownAndUsableSauceRecipes();

            if (!ShouldUpdateDropdown(saucesDropdown, usableSauceRecipes, out int recipesCountDifference))
                return;

            CreateDefaultDropdownOption(saucesDropdown, ALL_SAUCES_LOC_ID, defaultSauceSprite);

            // Read after the default option may have been added, so the first new recipe index is
            // offset - 1. Example: an empty dropdown with 3 recipes gives a difference of 3, a
            // count of 1 after the 'all' option, and indices 0, 1 and 2; 'all' plus 2 options with
            // 3 recipes gives a difference of 1 and index 2.
            int localSauceOffset = saucesDropdown.options.Count;

            for (int i = 0; i < recipesCountDifference; i++)
            {
                PizzaRecipeBase recipe = configurations.Pizza.Recipes.GetRecipe(usableSauceRecipes[localSauceOffset + i - 1], PizzaRecipeType.SauceRecipe);

                CreateDropdownOption(recipe.RecipeNameLocID, recipe.RecipeIcon, saucesDropdown);
            }
        }

        /// <summary>
        /// Dough counterpart of TryPopulateSaucesDropdown, with the same option layout and offset
        /// arithmetic.
        /// </summary>
        private void TryPopulateDoughsDropdown()
        {
            if (!Game.Services.TryGetService(out PizzaService pizzaService)
                || pizzaService.RecipesManager == null
                || pizzaService.PlayerStats == null)
            {
                return;
            }

            usableDoughRecipes = pizzaService.RecipesManager.GetKnownAndUsableDoughRecipes();

            if (!ShouldUpdateDropdown(doughsDropdown, usableDoughRecipes, out int recipesCountDifference))
                return;

            CreateDefaultDropdownOption(doughsDropdown, ALL_DOUGHS_LOC_ID, defaultDoughSprite);

            int localDoughOffset = doughsDropdown.options.Count;
            for (int i = 0; i < recipesCountDifference; i++)
            {
                PizzaRecipeBase recipe = configurations.Pizza.Recipes.GetRecipe(usableDoughRecipes[localDoughOffset + i - 1], PizzaRecipeType.DoughRecipe);

                CreateDropdownOption(recipe.RecipeNameLocID, recipe.RecipeIcon, doughsDropdown);
            }
        }

        /// <summary>
        /// Counts recipes not yet shown: a non-empty dropdown holds the 'all' option plus one per
        /// recipe, so 5 recipes against 4 options gives 5 - 4 + 1 = 2, while an empty dropdown
        /// needs every recipe. Zero or a negative result means no change.
        /// </summary>
        private bool ShouldUpdateDropdown(TMP_Dropdown targetDropdown, List<int> targetRecipes, out int recipesCountDifference)
        {
            recipesCountDifference = targetDropdown.options.Count > 0
                ? targetRecipes.Count - targetDropdown.options.Count + 1
                : targetRecipes.Count;

            return recipesCountDifference > 0;
        }

        /// <summary>
        /// Adds the 'all' entry only to an empty dropdown, which keeps it at index 0.
        /// </summary>
        private void CreateDefaultDropdownOption(TMP_Dropdown targetDropdown, string localizationID, Sprite defaultSprite)
        {
            if (targetDropdown.options.Count == 0)
            {
                CreateDropdownOption(localizationID, defaultSprite, targetDropdown);
            }
        }

        /// <summary>
        /// Text is localized when the option is created; LocalizationOnLanguageChange rewrites it
        /// later.
        /// </summary>
        private void CreateDropdownOption(string localizationID, Sprite defaultSprite, TMP_Dropdown targetDropdown)
        {
            TMP_Dropdown.OptionData localOptionDoughData = new TMP_Dropdown.OptionData()
            {
                text = Localization.Get(localizationID),
                image = defaultSprite
            };
            targetDropdown.options.Add(localOptionDoughData);
        }

        /// <summary>
        /// The placeholder must be a TextMeshProUGUI, or the cast throws.
        /// </summary>
        private void LocalizeSearchFieldLabel()
        {
            ((TextMeshProUGUI)searchField.placeholder).text = Localization.Get(SEARCH_FIELD_LABEL);
        }

        /// <summary>
        /// Immutable record of one filter choice, passed through OnFiltersSelected.
        /// </summary>
        public class PizzaFilter
        {
            public PizzaRecipeBase DoughRecipe { get; }
            public PizzaRecipeBase SauceRecipe { get; }
            public List<int> IngredientIDs { get; }

            /// <summary>
            /// ApplyFilters builds one only when something is selected, so the instances it creates
            /// report true here.
            /// </summary>
            public bool IsFiltering => DoughRecipe != null || SauceRecipe != null || (IngredientIDs != null && IngredientIDs.Count > 0);

            public PizzaFilter(PizzaRecipeBase doughRecipe, PizzaRecipeBase sauceRecipe, List<int> ingredientIDs)
            {
                DoughRecipe = doughRecipe;
                SauceRecipe = sauceRecipe;
                IngredientIDs = ingredientIDs;
            }
        }
    }
}
