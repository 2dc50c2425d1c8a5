/*
 * Switches the recipes tab of the handbook between a grid of recipes and a details panel for one
 * recipe, and sends each frame's input to whichever of the two is showing. HandbookBeforeOpen
 * fills the grid and subscribes to grid, details, search-field and sort-control events, and
 * HandbookAfterClose removes those subscriptions. BecameActiveView and BecameInactiveView attach
 * the gamepad text-entry handler to the search field and detach it again. Opening a recipe swaps
 * the two presentation lists and raises DetailsViewStateChanged. Going back restores the grid,
 * reselects that recipe's grid element under joystick control, and clears the details flag one
 * frame later.
 */
using System;
using System.Collections.Generic;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI.Handbook {
    
    public class GUIHandbookRecipesView : GUIHandbookViewBase {
        
        /// <summary>
        /// Objects shown only in grid mode; entries may be null, because they are toggled with
        /// SetActiveWithNullCheck.
        /// </summary>
        [SerializeField] private List<GameObject> recipesGridPresentations;
        
        /// <summary>
        /// Objects shown only in details mode; they are toggled opposite to
        /// recipesGridPresentations.
        /// </summary>
        [SerializeField] private List<GameObject> recipesDetailsPresentations;

        [SerializeField] private GUIHandbookRecipeDetailsView recipeDetailsView;
        
        [SerializeField] private GUIHandbookRecipesGrid handbookRecipesGrid;
        
        [SerializeField] private TMP_InputField searchInputField;

        [SerializeField] private List<GUIHandbookSortControl> recipesGridContentSortControls;
        
        [SerializeField] private GameObject selectRecipeHint;
        [SerializeField] private GameObject backFromRecipeDetailsHint;
        [SerializeField] private GameObject pinUnpinRecipeHint;

        [SerializeField] private List<GUINavigationSetter> navigationSetters;
        
        /// <summary>
        /// Backing field for IsDisplayingRecipeDetails; HandleUpdate reads it directly, and writing
        /// it directly would skip DetailsViewStateChanged.
        /// </summary>
        private bool isDisplayingRecipeDetails;
        
        /// <summary>
        /// Created lazily by the GamepadInputHandler property, so code should go through the
        /// property and not this field.
        /// </summary>
        private GUISteamGamepadInputHandler gamepadInputHandler;
        
        /// <summary>
        /// Raised on every assignment to IsDisplayingRecipeDetails, even when the value does not
        /// change.
        /// </summary>
        public event Action<bool> DetailsViewStateChanged;

        /// <summary>
        /// Builds and initializes the handler on first access, so OnDestroy and the activation
        /// methods get a handler even if Initialize never ran.
        /// </summary>
        private GUISteamGamepadInputHandler GamepadInputHandler {
            get {
                if (gamepadInputHandler == null) {
                    gamepadInputHandler = new GUISteamGamepadInputHandler();
                    gamepadInputHandler.Init();
                }
                return gamepadInputHandler;
            }
        }

        public bool IsDisplayingRecipeDetails {
            get => isDisplayingRecipeDetails;
            private set {
                isDisplayingRecipeDetails = value;
                DetailsViewStateChanged?.Invoke(isDisplayingRecipeDetails);
            }
        }
        
        /// <summary>
        /// True while the search field holds the UI selection, meaning typed keys go to the search;
        /// false when no EventSystem exists.
        /// </summary>
        public override bool IsUsingKeyboardInput {
            get => Extensions.IsNull(EventSystem.current) == false &&
                   EventSystem.current.currentSelectedGameObject == searchInputField.gameObject;
        }
        
        /// <summary>
        /// The view claims the back input only in details mode, where back returns to the grid.
        /// </summary>
        public override bool IsUsingJoystickBackInput {
            get => IsDisplayingRecipeDetails;
        }
        
        public GUIHandbookRecipesGrid HandbookRecipesGrid {
            get => handbookRecipesGrid;
        }

        public override void Initialize() {
            base.Initialize();

            handbookRecipesGrid.Initialize();

            GamepadInputHandler.Init();
        }
        
        private void OnDestroy() {
            GamepadInputHandler.Deinit();
        }

        /// <summary>
        /// Hooks the gamepad text window to the search field, then clears the UI selection so
        /// nothing starts out selected.
        /// </summary>
        public override void BecameActiveView() {
            base.BecameActiveView();
        
            UpdateHintsState();

            GamepadInputHandler.WindowClosed += OnGamepadInputReceived;
            // Selecting the search field opens the gamepad text window, and its WindowClosed text
            // reaches OnGamepadInputReceived.
            searchInputField.onSelect.AddListener(GamepadInputHandler.OpenWindow);
            
            EventSystem.current.SetSelectedGameObject(null);
        }
        
        public override void BecameInactiveView() {
            base.BecameInactiveView();

            GamepadInputHandler.WindowClosed -= OnGamepadInputReceived;
            searchInputField.onSelect.RemoveListener(GamepadInputHandler.OpenWindow);
            
            // The hints depend on IsActiveView, so they are refreshed after the base call.
            UpdateHintsState();
        }

        public override void HandbookBeforeOpen() {
            base.HandbookBeforeOpen();

            // The grid is respawned before any events are hooked, so each opening starts from
            // fresh grid content.
            handbookRecipesGrid.SpawnRecipes();
            
            handbookRecipesGrid.RecipeDetailsRequested += HandleOnRecipeDetailsRequested;
            recipeDetailsView.BackClicked += HandleOnRecipeDetailsViewBackClicked;
            searchInputField.onValueChanged.AddListener(SearchInputFieldOnValueChanged);

            // The navigation links are rebuilt on the next frame, after the grid has been
            // respawned this frame.
            Game.Coroutines.StartWaitForNextFrame(UpdateNavigationSetters);
            
            foreach (var sortControl in recipesGridContentSortControls) {
                sortControl.Clicked += RecipesSortControlOnClicked;
            }
            
            UpdateHintsState();
            UpdateGridSortControlsSelectedState();
            
            Game.Coroutines.StartWaitForNextFrame(UpdateNavigationSetters);

            // Only the active tab clears the global selection, so opening the handbook on another
            // tab leaves that tab's selection alone.
            if (IsActiveView) {
                EventSystem.current.SetSelectedGameObject(null);
            }
            
        }
        
        /// <summary>
        /// Puts the text typed in the gamepad window into the search field, then relinks navigation
        /// because the visible grid may have changed.
        /// </summary>
        private void OnGamepadInputReceived(string desiredText) {
            searchInputField.text = desiredText;
            UpdateNavigationSetters();
        }

        private void UpdateNavigationSetters() {
            foreach (var navigationSetter in navigationSetters) {
                navigationSetter.UpdateNavigation();
            }
        }
        
        public override void HandbookAfterClose() {
            base.HandbookAfterClose();

            // Removes the handlers added in HandbookBeforeOpen, so reopening the handbook does not
            // stack duplicates.
            handbookRecipesGrid.RecipeDetailsRequested -= HandleOnRecipeDetailsRequested;
            searchInputField.onValueChanged.RemoveListener(SearchInputFieldOnValueChanged);

            recipeDetailsView.BackClicked -= HandleOnRecipeDetailsViewBackClicked;
            
            foreach (var sortControl in recipesGridContentSortControls) {
                sortControl.Clicked -= RecipesSortControlOnClicked;
            }
            
            searchInputField.onValueChanged.RemoveListener(SearchInputFieldOnValueChanged);
            searchInputField.onSelect.RemoveListener(GamepadInputHandler.OpenWindow);
            
        }

        /// <summary>
        /// Does nothing unless this tab is active. Generic input runs first, then either the
        /// details view or the grid gets the update, never both. The back handler clears the flag
        /// only on the next frame, so the frame that handles back still updates the details view.
        /// </summary>
        public override void HandleUpdate() {
            if (IsActiveView == false) {
                return;
            }

            HandleGenericInput();

            if (isDisplayingRecipeDetails == true) {
                recipeDetailsView.HandleUpdate();
                return;
            }
            
            handbookRecipesGrid.HandleUpdate();
        }

        /// <summary>
        /// A back or close press in details mode returns to the grid. Every frame, when the grid
        /// has a first element, it is passed to the joystick default-selection helper.
        /// </summary>
        private void HandleGenericInput() {
            if (IsDisplayingRecipeDetails == true && ShelterInputUtils.BackOrClose()) {
                HandleOnRecipeDetailsViewBackClicked();
            }

            GameObject firstGridGameObject = handbookRecipesGrid.FirstGridElementGameObject();
            if (Extensions.IsNull(firstGridGameObject) == false) {
                GUISelectionUtils.TrySelectDefaultElementForJoystick(firstGridGameObject);
            }
        }

        /// <summary>
        /// Each change to the search text refilters the grid and relinks navigation over the
        /// elements that are still visible.
        /// </summary>
        private void SearchInputFieldOnValueChanged(string searchValue) {
            handbookRecipesGrid.ApplySearch(searchValue);
            UpdateNavigationSetters();
        }
        
        /// <summary>
        /// Applies the clicked control's sort type to the grid, then refreshes which control is
        /// highlighted.
        /// </summary>
        private void RecipesSortControlOnClicked(GUIHandbookSortControl<GenericGridContentSortType> control) {
            handbookRecipesGrid.ApplySortType(control.SortType);
            UpdateGridSortControlsSelectedState();
        }

        /// <summary>
        /// Highlights each control whose SortType equals the grid's current sort and unhighlights
        /// the rest.
        /// </summary>
        private void UpdateGridSortControlsSelectedState() {
            foreach (var sortControl in recipesGridContentSortControls) {
                sortControl.SetSelected(sortControl.SortType == handbookRecipesGrid.CurrentSortType);
            }
        }

        /// <summary>
        /// Sets the flag first, so listeners and the hints see details mode; the grid selection is
        /// cleared before the panel is filled and shown.
        /// </summary>
        private void HandleOnRecipeDetailsRequested(Recipe recipe) {
            IsDisplayingRecipeDetails = true;
            UpdateHintsState();
            handbookRecipesGrid.DeselectAll();
            recipeDetailsView.SetupForRecipe(recipe);
            recipeDetailsView.SetActive(true);
            
            recipesDetailsPresentations.ForEach(x => x.SetActiveWithNullCheck(true));
            recipesGridPresentations.ForEach(x => x.SetActiveWithNullCheck(false));
        }

        /// <summary>
        /// Restores the grid and, under joystick control, reselects the grid element of the recipe
        /// that was open so focus returns to it. IsDisplayingRecipeDetails stays true until the
        /// next frame, so until then IsUsingJoystickBackInput stays true and HandleUpdate keeps
        /// updating the details view.
        /// </summary>
        public void HandleOnRecipeDetailsViewBackClicked() {
            recipesDetailsPresentations.ForEach(x => x.SetActiveWithNullCheck(false));
            recipesGridPresentations.ForEach(x => x.SetActiveWithNullCheck(true));
            
            
            UpdateHintsState();

            if (Game.Input.JoystickControl == true) {
                // Expects the grid to hold an element for the recipe currently shown in the
                // details view.
                GUIHandbookRecipesGridElement gridElement = handbookRecipesGrid.FindGridElement(recipeDetailsView.CurrentRecipe);
                gridElement.SetSelected(true);
                EventSystem.current.SetSelectedGameObject(gridElement.gameObject);
            }

            Game.Coroutines.StartWaitForNextFrame(() => {
                IsDisplayingRecipeDetails = false;
            });
            
            recipeDetailsView.SetActive(false);
        }
        
        /// <summary>
        /// The select hint shows only in grid mode, the back hint only in details mode, and the pin
        /// hint whenever the tab is active; all three hide when it is inactive.
        /// </summary>
        private void UpdateHintsState() {
            selectRecipeHint.SetActiveWithNullCheck(IsActiveView && IsDisplayingRecipeDetails == false);
            backFromRecipeDetailsHint.SetActiveWithNullCheck(IsActiveView && IsDisplayingRecipeDetails == true);
            pinUnpinRecipeHint.SetActiveWithNullCheck(IsActiveView);
        }
            
        /// <summary>
        /// True only when the details panel is active in the hierarchy and shows the recipe with
        /// this ID.
        /// </summary>
        public bool IsRecipeDetailsOpened(int recipeID) {
            if (recipeDetailsView.gameObject.activeInHierarchy == false) {
                return false;
            }

            return recipeDetailsView.CurrentRecipe != null &&
                   recipeDetailsView.CurrentRecipe.ID == recipeID;
        }
            
        /// <summary>
        /// Forwards to the grid, which supplies both the bool result and the out Transform.
        /// </summary>
        public bool GetRecipePosition(int recipe, out Transform pos) {
            return handbookRecipesGrid.GetRecipePosition(recipe, out pos);
        }
    }
}
