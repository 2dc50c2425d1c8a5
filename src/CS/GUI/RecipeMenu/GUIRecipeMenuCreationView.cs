/*
 * Drives the recipe-menu creation window, where recipes move between an available list and today's
 * selected menu before the day starts. Opening the window pulls the menu service from
 * ClassicGameService, fills both panels, draws promoted products and shows cooking points and
 * fame. Recipe changes from the available panel flow back through OnSelectableRecipesChanged,
 * which refreshes the add-all and remove-all buttons and the promoted-product bonuses. The end
 * button follows the selected panel's requirement check, except while an active pizza tutorial
 * still has a next step queued. Under joystick control, window-wide shortcuts are polled in
 * ShowGenericJoystickHints, which the hints controller calls from its Update.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI.ScreenUI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WI;

namespace CS.GUI.RecipeMenu
{
    public class GUIRecipeMenuCreationView : GUIGenericWindow
    {
        /// <summary>
        /// Layout for todaysMenuRect when the ManagersTrust perk is locked: both anchors and the
        /// pivot collapse onto the parent's left-middle point.
        /// </summary>
        private static readonly Vector2 PIVOT_WITH_PERK_LOCKED = new Vector2(0, 0.5f);
        private static readonly Vector2 ANCHOR_MAX_WITH_PERK_LOCKED = new Vector2(0, 0.5f);
        private static readonly Vector2 ANCHOR_MIN_WITH_PERK_LOCKED = new Vector2(0, 0.5f);

        /// <summary>
        /// Layout for an unlocked perk: the anchors span the parent's top edge (x from 0 to 1 at y
        /// 1), so the rect stretches horizontally and hangs from a top-left pivot.
        /// </summary>
        private static readonly Vector2 PIVOT_WITH_PERK_UNLOCKED = new Vector2(0, 1);
        private static readonly Vector2 ANCHOR_MAX_WITH_PERK_UNLOCKED = new Vector2(1, 1);
        private static readonly Vector2 ANCHOR_MIN_WITH_PERK_UNLOCKED = new Vector2(0, 1);

        [SerializeField, Space(15)]
        private GUIRecipeMenuSelectedRecipes selectedRecipesPanel;

        [SerializeField]
        private GUIJoystickScrollViewUpdater selectedRecipesScrollUpdater;

        [SerializeField]
        private GUIRecipeMenuAvailableRecipes availableRecipesPanel;

        [SerializeField]
        private GUIJoystickScrollViewUpdater availableRecipesScrollUpdater;

        [SerializeField, Space(15)]
        private Button addAllButton;

        [SerializeField]
        private Button removeAllButton;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI addAllButtonText;

        [SerializeField, Space(15)]
        private GameObject dishOfTheDayInfo;

        [SerializeField, Space(15)]
        private RecipeMenuPromotedProduct[] promotedProductInfoGroups;

        [SerializeField, Space(15)]
        private TextMeshProUGUI pointsText;

        [SerializeField]
        private Image fameStarsMask;

        [SerializeField, Space(15)]
        private RecipeMenuRecipeDetailsControllerInputHandler recipeDetailsHintsController;

        [SerializeField, Space(15)]
        private Button endButton;

        /// <summary>
        /// Product IDs drawn on the current opening; entry i is shown by
        /// promotedProductInfoGroups[i].
        /// </summary>
        private List<int> promotedProducts = new List<int>();

        [SerializeField]
        private RectTransform todaysMenuRect;

        /// <summary>
        /// Both caches start at -1, so the first HandleFameAndCookingPointsDisplay call writes the
        /// text and fill unless the stat itself is -1.
        /// </summary>
        private int currentPoints = -1;
        private int currentFame = -1;

        public GUIRecipeMenuSelectedRecipes SelectedRecipesPanel => selectedRecipesPanel;

        /// <summary>
        /// Builds a new list from the array on every access, so each per-index read in the loops
        /// below converts the array again.
        /// </summary>
        public IReadOnlyList<RecipeMenuPromotedProduct> PromotedProductsInfoGroups =>
            promotedProductInfoGroups.ToList();
        public GUIRecipeMenuAvailableRecipes AvailableRecipesPanel => availableRecipesPanel;

        /// <summary>
        /// Reads the remove-all button's component enabled flag, not the interactable state that
        /// HandleAddRemoveAllButton changes.
        /// </summary>
        public bool CanModifySelectedList => removeAllButton.enabled;

        protected override bool ShouldHideCursorForJoystick => true;

        private void Awake()
        {
            // Unsubscribing first leaves only one handler attached. The direct call then sets the
            // end button from the panel's current state before any change event fires.
            selectedRecipesPanel.MenuWorkloadChanged -= PerformEndButtonStateCheck;
            selectedRecipesPanel.MenuWorkloadChanged += PerformEndButtonStateCheck;
            PerformEndButtonStateCheck(selectedRecipesPanel.SelectedMenuMeetsAllRequirements);

            addAllButton.onClick.AddListener(OnAddAllButtonClicked);
            removeAllButton.onClick.AddListener(OnRemoveAllButtonClicked);
            availableRecipesPanel.SelectedRecipesChanged -= OnSelectableRecipesChanged;
            availableRecipesPanel.SelectedRecipesChanged += OnSelectableRecipesChanged;
            Game.Input.OnControllerChanged += OnControllerChanged;
        }

        protected override void OnDestroy()
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Switching to a joystick moves selection to the selected-recipes panel. CheckCursor runs
        /// on every controller change, whatever the type.
        /// </summary>
        private void OnControllerChanged(ControllerType type)
        {
            if (type == ControllerType.Joystick)
            {
                SelectDefaultElement();
            }

            CheckCursor(true);
        }
        /// <summary>
        /// Runs every frame. It keeps a default selection for joystick use and hands each scroll
        /// updater the game objects of its list, rebuilt from the panel on each call.
        /// </summary>
        private void Update()
        {
            GUISelectionUtils.TrySelectDefaultElementForJoystick(selectOnOpen.gameObject);
            this.selectedRecipesScrollUpdater.Update(
                selectedRecipesPanel.CurrentlySelectedRecipes.Select(x => x.gameObject));
            this.availableRecipesScrollUpdater.Update(
                availableRecipesPanel.SpawnedRecipes.Select(x => x.gameObject));
        }

        private void SelectDefaultElement()
        {
            EventSystem.current.SetSelectedGameObject(selectedRecipesPanel.gameObject);
        }

        /// <summary>
        /// While the recipe details view is active, its own controller shows the hints and the
        /// add-all and remove-all shortcuts are skipped. The filter jump, filter reset and
        /// start-day checks run in either case.
        /// </summary>
        public void ShowGenericJoystickHints(GUIInputTutorial customPrefab, GameObject customParent)
        {
            if (recipeDetailsHintsController.isActiveAndEnabled)
            {
                recipeDetailsHintsController.ShowHintsForJoystick(customPrefab, customParent);
            }
            else
            {
                // Both shortcuts gate on their button's interactable state.
                if (Game.Input.RecipeMenuAddAllRecipes.GetButtonDown() && addAllButton.interactable)
                {
                    OnAddAllButtonClicked();
                }

                if (removeAllButton.interactable && Game.Input.RecipeMenuRemoveAllRecipes.GetButtonDown())
                {
                    OnRemoveAllButtonClicked();
                }
            }

            // Jumping to filters selects the first mode filter and skips the clear-filters and
            // start-day checks for that call.
            if (Game.Input.RecipeMenuJumpToFilters.GetButtonDown(true, "custom_menu_jump_to_filters",
                                                   customPrefab: customPrefab,
                                                   customParent: customParent))
            {
                EventSystem.current.SetSelectedGameObject(availableRecipesPanel.ModeFilters[0].gameObject);
            }
            else
            {
                if (availableRecipesPanel.AnyFilterActive &&
                    Game.Input.RecipeMenuRemoveFilters.GetButtonDown(true, "custom_menu_clear_filters",
                        customPrefab: customPrefab,
                        customParent: customParent))
                {
                    availableRecipesPanel.ResetModeFilters();
                }

                // Start-day is allowed when the tutorial controller is inactive, or when its
                // current step has no next step. With no controller at all, Me is null, the first
                // comparison is false and the second is true, so the shortcut stays available.
                if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.Active == false ||
                    LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.CurrentPhase?.CurrentSteps?[0].NextSteps?[0] == null)
                {
                    // The menu must also meet all requirements. The click goes through the end
                    // button's own onClick, so its listeners run as for a real press.
                    if (Game.Input.RecipeMenuStartDay.GetButtonDown() && selectedRecipesPanel.SelectedMenuMeetsAllRequirements)
                    {
                        endButton.onClick?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// GetComponentsInChildren is called without includeInactive, so only active buttons are
        /// found. Each button that is available but not yet on the menu is selected;
        /// already-selected ones are not passed to SelectedRecipeForMenu again.
        /// </summary>
        private void OnAddAllButtonClicked()
        {
            RecipeMenuSelectionButton[] allAppearingRecipes = GetComponentsInChildren<RecipeMenuSelectionButton>();

            foreach (RecipeMenuSelectionButton availableRecipe in allAppearingRecipes)
            {
                if (availableRecipe.IsAvailableForMenu && !availableRecipe.IsSelectedForMenu)
                {
                    availableRecipe.SelectedRecipeForMenu();
                }
            }
        }

        /// <summary>
        /// Calls RemoveRecipe on every active selected-recipe row under this window. Each row
        /// decides whether the available panel or the selected panel performs the removal.
        /// </summary>
        private void OnRemoveAllButtonClicked()
        {
            GUIRecipeMenuSelectedRecipe[] allPlacesInList = GetComponentsInChildren<GUIRecipeMenuSelectedRecipe>();

            foreach (GUIRecipeMenuSelectedRecipe selectedRecipe in allPlacesInList)
            {
                selectedRecipe.RemoveRecipe();
            }
        }

        /// <summary>
        /// Invoked by the available panel's SelectedRecipesChanged event and again at the end of
        /// OpenWindow.
        /// </summary>
        public void OnSelectableRecipesChanged()
        {
            HandleAddRemoveAllButton();
            HandlePromotedProductsStatus();
        }

        /// <summary>
        /// Remove-all becomes interactable if any visible recipe is on the menu, and add-all if any
        /// visible recipe is available but unselected. Example: three buttons, one selected and two
        /// unavailable, give remove-all on and add-all off. This overwrites whatever
        /// SetInteractabilityOfAddingToMenuButtons set.
        /// </summary>
        private void HandleAddRemoveAllButton()
        {
            RecipeMenuSelectionButton[] allAppearingRecipes = GetComponentsInChildren<RecipeMenuSelectionButton>();
            bool hasAnyDishInSelectedMenu = allAppearingRecipes.Any(x => x.IsSelectedForMenu);
            removeAllButton.interactable = hasAnyDishInSelectedMenu;

            bool recipesAvailableToAdd = allAppearingRecipes.Any(x => x.IsAvailableForMenu && !x.IsSelectedForMenu);
            addAllButton.interactable = recipesAvailableToAdd;
        }

        /// <summary>
        /// Clears every bonus first, then re-marks each group whose product an active selected
        /// recipe needs, so deselected recipes lose their bonus. Example: an active row needing
        /// products 4 and 7, while group 1 promotes 7, sets group 1's bonus. A row inactive in the
        /// hierarchy counts for nothing.
        /// </summary>
        private void HandlePromotedProductsStatus()
        {
            foreach (var promotedProductsInfoGroup in PromotedProductsInfoGroups)
            {
                promotedProductsInfoGroup.SetPromotedProductBonus(false);
            }

            foreach (var selectedRecipe in selectedRecipesPanel.CurrentlySelectedRecipes)
            {
                if (selectedRecipe.gameObject.activeInHierarchy == false)
                {
                    continue;
                }

                var currentRecipe = LanleTix.TemporalSingleton<RecipesManager>.Me.GetRecipeTemplate(selectedRecipe.RecipeID);
                var pizzaProducts = currentRecipe.GetRecipeNeededProducts();

                foreach (var product in pizzaProducts)
                {
                    for (int i = 0; i < PromotedProductsInfoGroups.Count; i++)
                    {
                        if (PromotedProductsInfoGroups[i].ProductID == product)
                        {
                            PromotedProductsInfoGroups[i].SetPromotedProductBonus(true);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Without a ClassicGameService the window closes instead of opening. The selected panel is
        /// prepared first, and the available panel's FillData is given the selected panel's
        /// HandleRecipeChange as its callback.
        /// </summary>
        public override void OpenWindow()
        {
            if (Game.Services.TryGetService<ClassicGameService>(out ClassicGameService service))
            {
                base.OpenWindow();
                selectedRecipesPanel.PrepareWindow(service.MenuService);
                availableRecipesPanel.FillData(service.MenuService, selectedRecipesPanel.HandleRecipeChange);

                HandlePromotedProducts();
                HandleFameAndCookingPointsDisplay();

                // The ManagersTrust perk decides whether the dish-of-the-day info shows and which
                // anchor set todaysMenuRect gets. The y position is zeroed after the anchors
                // change. If the perk isn't found, the info is hidden and the rect layout is left
                // as it was.
                if (SkillSystem.TryGetPerkStatic<ManagersTrust>(out ManagersTrust managerTrustPerk))
                {
                    dishOfTheDayInfo.SetActive(managerTrustPerk.IsUnlock);
                    if (managerTrustPerk.IsUnlock)
                    {
                        todaysMenuRect.anchorMin = ANCHOR_MIN_WITH_PERK_UNLOCKED;
                        todaysMenuRect.anchorMax = ANCHOR_MAX_WITH_PERK_UNLOCKED;
                        todaysMenuRect.pivot = PIVOT_WITH_PERK_UNLOCKED;
                    }
                    else
                    {
                        todaysMenuRect.anchorMin = ANCHOR_MIN_WITH_PERK_LOCKED;
                        todaysMenuRect.anchorMax = ANCHOR_MAX_WITH_PERK_LOCKED;
                        todaysMenuRect.pivot = PIVOT_WITH_PERK_LOCKED;
                    }
                    todaysMenuRect.anchoredPosition = new Vector2(todaysMenuRect.anchoredPosition.x, 0);
                }
                else
                {
                    dishOfTheDayInfo.SetActive(false);
                }
                
                // An active tutorial starts the wait that later enables the end button.
                if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.Active ?? false)
                {
                    SetupTutorial();
                }

                if (Game.Input.JoystickControl)
                {
                    SelectDefaultElement();
                }
                
                // Brings add-all, remove-all and the promoted bonuses in line with the freshly
                // filled panels.
                OnSelectableRecipesChanged();
            }
            else
            {
                CloseWindow();
            }
        }

        /// <summary>
        /// Waits until the tutorial has no next step and the menu meets all requirements, then
        /// calls PerformEndButtonStateCheck(true). With no next step, that method skips its early
        /// return, so the end button becomes interactable.
        /// </summary>
        private void SetupTutorial()
        {
            Game.Coroutines.StartWaitForPredicate(
                () => LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.CurrentPhase?.CurrentSteps?[0].NextSteps?[0]
                      == null && selectedRecipesPanel.SelectedMenuMeetsAllRequirements, () => PerformEndButtonStateCheck(true), 0.1f);
        }

        /// <summary>
        /// Tutorial helper that gives one interactable value to the add handlers (inactive ones
        /// included), the buy buttons, every selected row's remove button and the add-all button.
        /// excludeFirstActive reaches only the add handlers. A later OnSelectableRecipesChanged
        /// recomputes add-all from the recipe states.
        /// </summary>
        public void SetInteractabilityOfAddingToMenuButtons(bool desiredValue, bool excludeFirstActive = false)
        {
            RecipeMenuTutorialButtonInteractabilityHandler[] interactabilityHandlers =
                availableRecipesPanel.GetComponentsInChildren<RecipeMenuTutorialButtonInteractabilityHandler>(true);

            foreach (var interactabilityHandler in interactabilityHandlers)
            {
                interactabilityHandler.SetButtonInteractability(desiredValue, excludeFirstActive);
            }

            BuyRecipeButton[] buyRecipeButtons =
                availableRecipesPanel.GetComponentsInChildren<BuyRecipeButton>(true);

            foreach (var buyRecipeButton in buyRecipeButtons)
            {
                buyRecipeButton.HandleInteractabilityDuringTutorial(desiredValue);
            }

            foreach (GUIRecipeMenuSelectedRecipe selectedRecipe in selectedRecipesPanel.CurrentlySelectedRecipes)
            {
                selectedRecipe.SetRemoveDishButtonInteractability(desiredValue);
            }

            addAllButton.interactable = desiredValue;
        }

        /// <summary>
        /// The UI is written only when a stat differs from its cached value. The star mask fills
        /// 0.2 per fame level, so level 3 gives 0.6 and level 5 gives 1. The fill is refreshed only
        /// when raw fame changes, not when fameLevel alone does.
        /// </summary>
        public void HandleFameAndCookingPointsDisplay()
        {
            if (PlayerStats.Me.cookingPoints != currentPoints)
            {
                currentPoints = PlayerStats.Me.cookingPoints;
                pointsText.text = currentPoints.ToString();
            }

            if (PlayerStats.Me.fame != currentFame)
            {
                currentFame = PlayerStats.Me.fame;
                fameStarsMask.fillAmount = PlayerStats.Me.fameLevel * 0.2f;
            }
        }

        /// <summary>
        /// Hides the available-recipes panel before the base window closes.
        /// </summary>
        public override void CloseWindow()
        {
            availableRecipesPanel.Hide();
            base.CloseWindow();
        }

        /// <summary>
        /// Draws three products during an active tutorial, otherwise MinAvailablePromotedProducts
        /// from the menu settings. If the service is missing, it logs and returns before touching
        /// the info groups.
        /// </summary>
        private void HandlePromotedProducts()
        {
            int amountToHandPick;
            
            if (Game.Services.TryGetService<ClassicGameService>(out ClassicGameService service))
            {
                if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.Active ?? false)
                {
                    amountToHandPick = 3;
                }
                else
                {
                    int defaultAmountToRandomize =
                        Game.Configurations.MenuSelectionSettings.MinAvailablePromotedProducts;

                    amountToHandPick = defaultAmountToRandomize;
                }

                promotedProducts = service.MenuService.MenuItemsManager.DrawRandomPromotedProducts(amountToHandPick);
            }
            else
            {
                Debug.LogError("Failed to randomize products! Early return");
                return;
            }

            SetProductsInfo();
            HandlePromotedProductsStatus();
        }

        /// <summary>
        /// Assigns drawn ID i to info group i. Groups past the drawn count keep whatever product
        /// they showed before.
        /// </summary>
        private void SetProductsInfo()
        {

            for (int i = 0; i < promotedProducts.Count; i++)
            {
                PromotedProductsInfoGroups[i].SetPromotedProduct(promotedProducts[i]);
            }
        }

        public List<int> GetSelectedMenu()
        {
            return selectedRecipesPanel.GetMenu();
        }

        /// <summary>
        /// During an active tutorial whose current step still has a next step, the end button is
        /// left unchanged. Otherwise its interactable state follows properMenu.
        /// </summary>
        private void PerformEndButtonStateCheck(bool properMenu)
        {
            if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.Active ?? false)
            {
                if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.CurrentPhase?.CurrentSteps?[0].NextSteps?[0] != null)
                {
                    return;
                }
            }

            endButton.interactable = properMenu;
        }
    }
}
