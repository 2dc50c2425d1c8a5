/*
 * Drives one recipe tile in the list of recipes available for a custom menu. SetData binds a
 * recipe together with callbacks for moving it into or out of the menu and for any click. The tile
 * routes details, buy and upgrade through its own handlers, which refresh the creation view's fame
 * and cooking-point display and the available-recipes panel. Selection state drives the highlight.
 * The mouse-only select and remove buttons are recomputed whenever availability, selection or the
 * active controller changes. ChangeRecipeVersion and BasicUpgradeAction rebind the tile to another
 * version of the same recipe, first taking it out of the menu where needed.
 */
using System;
using System.Linq;
using RecipeMenu;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using CS.GUI.ScreenUI;
using CS.GUI.TV;

namespace CS.GUI.RecipeMenu
{
    public class
    RecipeMenuSelectionButton : ScreenGUIRecipeButton,
                                                    ISelectHandler, IDeselectHandler

    {
        public bool ShouldBeVisible { get; set; } = true;
        public bool IsInteractable { get; set; } = true;

        [Space(15)] [SerializeField] private Button selectButton;
        [SerializeField] private Button removeButton;
        [SerializeField] private TextMeshProUGUI workload;

        [Space(15)] [SerializeField] private GameObject[] ojectsToToggle;

        [SerializeField]
        private UnityEngine.UI.Selectable selectable;

        /// <summary>
        /// Invoked with the tile's recipe each time it is toggled into or out of the menu.
        /// </summary>
        private Action<Recipe> SelectedForMenu;
        private Action AnyButtonClicked;

        private GUIMenuSelection CustomMenu => GUIKitchen.Me.BasicCustomMenu;

        private GUIRecipeMenuAvailableRecipes availableRecipes;
        public bool IsAvailableForMenu { get; private set; }

        private IRecipeMenuHintsHandler hintsHandler;
        public event Action<RecipeMenuSelectionButton> ButtonSelected;
        public event Action<RecipeMenuSelectionButton> ButtonDeselected;

        public UnityEngine.UI.Selectable Selectable => selectable;

        private bool isInteractionLimited;
        public bool IsInteractionLimited
        {
            // Limiting applies only while the pizza tutorial exists and is active; otherwise the
            // stored flag is ignored and this reads false.
            get => (LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.Active ?? false) && isInteractionLimited;
            set => isInteractionLimited = value;
        }

        private bool isSelectedForMenu;
        public bool IsSelectedForMenu
        {
            get => isSelectedForMenu;
            // Setting the flag always updates the highlight, so the selection state and the
            // highlight cannot drift apart.
            private set
            {
                isSelectedForMenu = value;
                Highlight(isSelectedForMenu);
            }
        }

        /// <summary>
        /// Both pinning hooks are overridden with empty bodies so the base class's pin behaviour
        /// does not run for this tile.
        /// </summary>
        protected override void HandlePinningRecipeElements()
        {
        }

        protected override void SetPinRecipeObjectState()
        {
        }


        void Awake()
        {
            // Listeners are cleared first so handlers cannot stack. Both buttons call the same
            // toggle, and which one is visible depends on the current selection.
            selectButton.onClick.RemoveAllListeners();
            selectButton.onClick.AddListener(() => SelectedRecipeForMenu());
            removeButton.onClick.RemoveAllListeners();
            removeButton.onClick.AddListener(() => SelectedRecipeForMenu());
        }


        protected override void OnEnable()
        {
            // Panel positions and button visibility are applied 0.2 seconds after enabling rather
            // than immediately.
            Game.Coroutines.StartWaitForSeconds(() =>
            {
                rtNameHidden.transform.localPosition = new Vector3(-0, -100);
                rtNameVisible.transform.localPosition = new Vector3(-0, -0); // Visible

                rtNamePanel.position = rtNameHidden.transform.position;
                rtInfoPanel.position = rtNameHidden.transform.position;

                UpdateActionButtonsVisibility();
            }, 0.2f);

            // Subscribed on every enable and removed in OnDisable, so each enabled tile holds one
            // subscription.
            Game.Input.OnControllerChanged += Input_OnControllerChanged;
            hintsHandler = GetComponent<IRecipeMenuHintsHandler>();
            availableRecipes = CustomMenu.GUIRecipeMenuCreationView.AvailableRecipesPanel;
        }

        public void OnSelect(BaseEventData eventData)
        {
            hintsHandler?.OnFocus();
            ButtonSelected?.Invoke(this);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            hintsHandler?.OnFocusEnded();
            ButtonDeselected?.Invoke(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Game.Input.OnControllerChanged -= Input_OnControllerChanged;
        }

        /// <summary>
        /// Binds the recipe to the base button with this tile's own details, buy and upgrade
        /// handlers. It then records the select and click callbacks, the availability, the workload
        /// text and the selection flag.
        /// </summary>
        public void SetData(Recipe r, Action<Recipe, bool> action, Action<int> buyAction, Action<int> upgradeAction,
            Action<Recipe> selectAction, Action performOnAnyButtonClicked, bool isUnlocked = false, bool isInMenu = false)
        {
            SetData(r, ShowRecipeDetails, BasicBuyAction, BasicUpgradeAction);
            SelectedForMenu = selectAction;
            AnyButtonClicked = performOnAnyButtonClicked;
            IsAvailableForMenu = isUnlocked;
            workload.text = r.WorkloadIntensity.ToString();
            UpdateActionButtonsVisibility();
            IsSelectedForMenu = isInMenu;
        }

        public void ActivateSale()
        {
            IsAvailableForMenu = true;
            UpdateActionButtonsVisibility();
        }

        public override void BasicBuyAction(int recipeID)
        {
            ActivateSale();
            CustomMenu.GUIRecipeMenuCreationView.HandleFameAndCookingPointsDisplay();
            availableRecipes.RefreshButtonsInfo();
            AnyButtonClicked?.Invoke();
        }

        /// <summary>
        /// When the tile is in the menu, the callback fires with the old recipe before rebinding
        /// and again with the upgraded one afterwards, so the handler sees the old version leave
        /// and the new one arrive. Availability and selection carry over to the upgraded recipe.
        /// </summary>
        public override void BasicUpgradeAction(int recipeID)
        {
            if (isSelectedForMenu)
            {
                SelectedForMenu?.Invoke(Recipe);
            }

            SetData(BuyRecipeButton.upgradedRecipe, ShowRecipeDetails, BasicBuyAction, BasicUpgradeAction,
                    SelectedForMenu, AnyButtonClicked, IsAvailableForMenu, IsSelectedForMenu);

            if (isSelectedForMenu)
            {
                SelectedForMenu(Recipe);
            }

            CustomMenu.GUIRecipeMenuCreationView.HandleFameAndCookingPointsDisplay();
            availableRecipes.RefreshButtonsInfo();
            AnyButtonClicked?.Invoke();
        }

        /// <summary>
        /// Wraps the buy and upgrade handlers so that a result from the details view also closes
        /// it. It then hides the list holding this tile while the details are shown;
        /// HandleRecipeDetailsViewClosed shows the list again.
        /// </summary>
        private void ShowRecipeDetails(Recipe recipe, bool showUpgraded)
        {
            Action<int> performOnResultAction = recipeID =>
            {
                BasicBuyAction(recipeID);
                HandleRecipeDetailsViewClosed();
            };

            Action<int> performOnUpgradeResultAction = recipeID =>
            {
                BasicUpgradeAction(recipeID);
                HandleRecipeDetailsViewClosed();
            };

            CustomMenu.ScreenGUIRecipeInfoWrapper.Show(recipe, showUpgraded, performOnResultAction,
                                                       performOnUpgradeResultAction, null);
            transform.parent.gameObject.SetActive(false);
        }

        public void HandleRecipeDetailsViewClosed()
        {
            transform.parent.gameObject.SetActive(true);
            CustomMenu.ScreenGUIRecipeInfoWrapper.Hide();
            CustomMenu.GUIRecipeMenuCreationView.AvailableRecipesPanel.HandleRecipeDetailsViewClosed();
        }

        public void SelectedRecipeForMenu()
        {
            // Flipping the property updates the highlight before the menu callback runs.
            IsSelectedForMenu = !isSelectedForMenu;

            SelectedForMenu?.Invoke(Recipe);

            UpdateActionButtonsVisibility();

            AnyButtonClicked?.Invoke();
        }

        /// <summary>
        /// If the tile's recipe is in the menu, it is toggled out first, because the tile is
        /// rebound with isInMenu false at the end.
        /// </summary>
        public void ChangeRecipeVersion()
        {
            if (CustomMenu.GUIRecipeMenuCreationView.GetSelectedMenu().Contains(this.Recipe.ID))
            {
                SelectedRecipeForMenu();
            }

            Recipe recipeToShow = null;
            var allRecipes = Game.Configurations.Common.Recipes.GetRecipesByContentID(LanleTix.Singleton<GameManager>.Me.CurrentContentIDs);
            Recipe upgrade = allRecipes.FirstOrDefault(x => x.ID == this.Recipe.UpgradeID);
            var menuItemsManager = Game.Services.GetService<ClassicGameService>().MenuService.MenuItemsManager;

            // has upgrade and is unlocked - we will display it right away
            if (this.Recipe.UpgradeID != -1 && upgrade != null && menuItemsManager.AvailableRecipes.Contains(upgrade.ID))
            {
                recipeToShow = allRecipes.FirstOrDefault(x => x.ID == this.Recipe.UpgradeID);
            }
            // no unlocked upgrade
            else
            {
                // These objects are hidden only on this path; the upgrade path leaves them as they
                // were.
                foreach (var obj in ojectsToToggle)
                {
                    obj.SetActive(false);
                }

                // just display the most downgraded version no matter what
                recipeToShow = GetMostDowngradedRecipeVersion(Recipe);
            }

            // The shown version can be added to the menu only if its own ID is among the recipes
            // the menu service lists as available.
            bool isAvailableForMenu = menuItemsManager.AvailableRecipes.Contains(recipeToShow.ID);

            SetData(recipeToShow, ShowRecipeDetails, BasicBuyAction, BasicUpgradeAction,
                    SelectedForMenu, AnyButtonClicked, isAvailableForMenu, false);
        }

        /// <summary>
        /// Walks down the upgrade chain by finding a recipe whose UpgradeID points at the current
        /// one. For a chain where A upgrades to B and B upgrades to C, starting at C finds B, then
        /// A; A is returned because nothing upgrades to it.
        /// </summary>
        public Recipe GetMostDowngradedRecipeVersion(Recipe sourceRecipe)
        {
            Recipe downgradedRecipe = Game.Configurations.Common.Recipes.GetRecipesByContentID(LanleTix.Singleton<GameManager>.Me.CurrentContentIDs)
                                                    .FirstOrDefault(x => x.UpgradeID == sourceRecipe.ID);
            if (downgradedRecipe != null)
            {
                return GetMostDowngradedRecipeVersion(downgradedRecipe);
            }

            return sourceRecipe;
        }

        /// <summary>
        /// Uses explicit navigation, so the given neighbours replace automatic navigation; a null
        /// neighbour leaves that direction with no target.
        /// </summary>
        public void SetupNavigation(Selectable up, Selectable down, Selectable left, Selectable right)
        {
            selectable.navigation = new UnityEngine.UI.Navigation
            {
                mode = UnityEngine.UI.Navigation.Mode.Explicit,
                selectOnUp = up,
                selectOnDown = down,
                selectOnLeft = left,
                selectOnRight = right
            };
        }

        private void Input_OnControllerChanged(Rewired.ControllerType controllerType)
        {
            UpdateActionButtonsVisibility();
        }

        /// <summary>
        /// The select and remove buttons are for mouse use only. Under joystick control, or when
        /// the recipe is not available for the menu, both are hidden. Otherwise exactly one shows:
        /// select when the recipe is not in the menu, and remove when it is.
        /// </summary>
        private void UpdateActionButtonsVisibility()
        {
            bool isJoystickControl = Game.Input.JoystickControl;
            selectButton.gameObject.SetActive(IsAvailableForMenu && !IsSelectedForMenu && !isJoystickControl);
            removeButton.gameObject.SetActive(IsAvailableForMenu && IsSelectedForMenu && !isJoystickControl);
        }
    }
}
