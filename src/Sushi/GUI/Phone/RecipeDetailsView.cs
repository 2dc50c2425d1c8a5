/*
 * Shows one recipe's icon, name and stars, plus either its ingredient list or its instruction
 * list, inside the phone. It also adapts the layout when the recipe is pinned to the top bar. Show
 * fetches the view, PrepareRecipeDetails copies a RecipeDetailsData into the widgets and tab
 * availability, and OnShowView picks a tab whose change handler refills the two list panels. The
 * data object is shared state: each frame stores the scroll position into it, and it keeps the
 * selected tab while it is the pinned element, so later visits restore both. Back walks the
 * PreviousData chain before falling back to the base behaviour.
 */
namespace Sushi.GUI.Phone
{
    using System;
    using System.Collections.Generic;
    using Baking.GUI.PhoneUI;
    using CS.GUI;
    using Sushi.GUI.Phone.RecipeDetails;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using LanleTix;

    public class RecipeDetailsView : MobileAppView
    {
        [Serializable]
        protected class ObjectPinnedViewSettings
        {
            public RectTransform rectTransform;
            public bool changeActive;
            public bool normalActive;
            public bool pinnedActive;
            public bool changeSize;
            public Vector2 normalSizeDelta;
            public Vector2 pinnedSizeDelta;
            public bool changePosition;
            public Vector2 normalAnchoredPosition;
            public Vector2 pinnedAnchoredPosition;
        }
        
        /// <summary>
        /// A normalized vertical position of 1 is the top of a Unity ScrollRect.
        /// </summary>
        public const float DEFAULT_SCROLL_POSITION = 1f;
        private const int INGREDIENTS_TAB = 0;
        private const int INSTRUCTIONS_TAB = 1;
        
        [Serializable]
        public class IngredientsListPanel : UIContentPanel<RecipeDetailsView, GUIIngredientListElement, IngredientListElementData>
        {
            protected override void SetData(GUIIngredientListElement uiElement, IngredientListElementData dataElement)
            {
                uiElement.SetData(dataElement);
            }
        
            protected override void OnElementSpawned(GUIIngredientListElement uiElement)
            {
                base.OnElementSpawned(uiElement);
                // Newly spawned ingredient rows take the current pinned state, since SetPinnedView
                // only reaches rows that already exist.
                uiElement.SetPinnedView(parentBehaviour.IsPinnedView);
            }
        }
        
        [Serializable]
        public class InstructionsListPanel : UIContentPanel<RecipeDetailsView, GUIInstructionListElement, string>
        {
            protected override void SetData(GUIInstructionListElement uiElement, string dataElement)
            {
                uiElement.SetData(dataElement);
            }
        }
        
        [Header("Details View")]
        [SerializeField]
        protected AutoLocalizedTextMeshProUGUI recipeNameText;

        [SerializeField]
        private Image recipeIcon;

        [Header("HackyQuickFix")]
        [SerializeField]
        private float setIconScale = 1.5f;
            
        [SerializeField]
        private SushiRecipesStars stars;

        [SerializeField] 
        protected Button backButton;

        [SerializeField]
        protected ExtendableButton pinButton;
        
        [Header("Pinned view")]
        [SerializeField]
        protected AutoLocalizedTextMeshProUGUI pinnedRecipeNameText;
        
        [SerializeField]
        private ExtendableButton ingredientsButton;

        [SerializeField]
        private ExtendableButton instructionsButton;

        [SerializeField]
        private GameObject ingredientsButtonInputHint;

        [SerializeField]
        private GameObject instructionsButtonInputHint;

        [SerializeField] 
        private List<ObjectPinnedViewSettings> pinObjectStates;

        [Header("Shared")]
        [SerializeField]
        private RecipeDetailsTabs tabs;

        [SerializeField]
        private IngredientsListPanel ingredientsPanel;

        [SerializeField]
        private InstructionsListPanel instructionsListPanel;
        
        [SerializeField]
        private LayoutGroup generalLayoutGroup;

        private RecipeDetailsData data;
        /// <summary>
        /// Tab ids offered by the current recipe, in ingredients-then-instructions order, cleared
        /// and refilled for each recipe.
        /// </summary>
        private readonly List<int> availableTabs = new List<int>();

        private bool IsRecipePinned
        {
            get { return data != null && data.Equals(PhoneController.Me.PinnedElement); }
        }

        private bool IsPinnedView { get; set; }

        /// <summary>
        /// Returns true only while the phone has no pinned element.
        /// </summary>
        protected override bool LockScrollOnShow => PhoneController.Me.PinnedElement == null;

        protected override bool ShouldDisplayVirtualCursor => false;

        protected override void Awake()
        {
            base.Awake();

            backButton.onClick.AddListener(OnBackClick);
            pinButton.onClick.AddListener(TogglePinRecipe);

            tabs.SelectedChanged += TabsOnSelectedChanged;
            ingredientsButton.onClick.AddListener(() => tabs.SelectTab(INGREDIENTS_TAB));
            instructionsButton.onClick.AddListener(() => tabs.SelectTab(INSTRUCTIONS_TAB));

            // Hides the row templates before any row is spawned.
            ingredientsPanel.ObjectPrefab.gameObject.SetActive(false);
            instructionsListPanel.ObjectPrefab.gameObject.SetActive(false);

            // The layout group stays off except when OnShowView rebuilds it once through
            // RebuildAndDisable.
            generalLayoutGroup.enabled = false;
        }

        private void TabsOnSelectedChanged()
        {
            // Tab events can arrive before PrepareRecipeDetails has set any data; they are ignored
            // then.
            if (data == null)
            {
                return;
            }
            
            DisplayTab(tabs.SelectedIndex);
            
            // Only the pinned recipe remembers its tab, so reopening it from the pin returns to
            // the same list.
            if (IsCurrentDataPinned())
            {
                data.PinnedRecipeActiveTab = tabs.SelectedIndex;
            }
        }

        private bool IsCurrentDataPinned()
        {
            return PhoneController.Me.PinnedElement == data;
        }

        private void DisplayTab(int tab)
        {
            // Only one panel holds rows at a time: the other gets an empty array, e.g. showing
            // instructions empties the ingredient rows.
            if (tab == INGREDIENTS_TAB)
            {
                instructionsListPanel.UpdateView(Array.Empty<string>());
                ingredientsPanel.UpdateView(data.Ingredients);
            }
            else
            {
                instructionsListPanel.UpdateView(data.Instructions);
                ingredientsPanel.UpdateView(Array.Empty<IngredientListElementData>());
            }
            
            if (IsPinnedView)
            {
                UpdatePinnedViewButtons();
            }

            // Clears the UI selection so no row of the replaced list stays selected.
            EventSystem.current.SetSelectedGameObject(null);
        }
        
        private void UpdatePinnedViewButtons()
        {
            // Preset 1 goes to the button of the selected tab and preset 0 to the other, with the
            // tab constants doubling as those preset numbers. For example, with instructions
            // selected the ingredients button gets 0 and the instructions button gets 1.
            ingredientsButton.SetPreset(tabs.SelectedIndex == INGREDIENTS_TAB
                ? INSTRUCTIONS_TAB
                : INGREDIENTS_TAB, true);

            instructionsButton.SetPreset(tabs.SelectedIndex == INSTRUCTIONS_TAB
                ? INSTRUCTIONS_TAB
                : INGREDIENTS_TAB, true);
            
            // The input hint shows on the button of the tab that is not selected, the one a switch
            // would move to.
            instructionsButtonInputHint.SetActive(tabs.SelectedIndex == INGREDIENTS_TAB);
            ingredientsButtonInputHint.SetActive(tabs.SelectedIndex == INSTRUCTIONS_TAB);
        }

        public override bool Back()
        {
            // Steps back to the recipe that opened this one; passing null keeps the current
            // CustomActionOnBack.
            if (data?.PreviousData != null)
            {
                Show(data.PreviousData, null);
                return true;
            }
            
            return base.Back();
        }

        private void OnBackClick()
        {
            Back();
        }

        public void PrepareRecipeDetails(RecipeDetailsData data)
        {
            this.data = data;

            recipeIcon.sprite = data.RecipeIcon;

            // HACK #67477 Fix the aspect default recipe icons have - they should be the same size
            // as set is a bit smaller in this app (less padding?). This should be done explicitly, not
            // based on the icon type.
            var scale = data.SourceObject is SushiSet ? setIconScale : 1f;
            // Applied to all three axes, so set icons grow by setIconScale (1.5 by default) and
            // all other icons reset to 1.
            recipeIcon.transform.localScale = new Vector3(scale, scale, scale);
            
            recipeNameText.text = data.RecipeNameLocId;
            pinnedRecipeNameText.text = data.RecipeNameLocId;

            stars.SetAmount(data.RecipeLevel);
            // Stars are hidden for recipes that cannot be upgraded, though their amount is still
            // set.
            stars.gameObject.SetActive(data.CanBeUpgraded);

            // Rebuilt on every call: e.g. a recipe with only instructions offers the list [1], and
            // the ingredients button is hidden.
            availableTabs.Clear();
            if (data.DisplayIngredientsTab)
            {
                availableTabs.Add(INGREDIENTS_TAB);
            }

            if (data.DisplayInstructionsTab)
            {
                availableTabs.Add(INSTRUCTIONS_TAB);
            }

            ingredientsButton.gameObject.SetActive(data.DisplayIngredientsTab);
            instructionsButton.gameObject.SetActive(data.DisplayInstructionsTab);

            tabs.SetAvailableTabs(availableTabs);
            
            // Restores the scroll offset that Update saved into this same data object on an
            // earlier visit.
            scrollRect.verticalNormalizedPosition = data.ScrollPosition;
        }

        public static void Show(RecipeDetailsData data, Action customOnBack = null)
        {
            var controller = PhoneController.Me;
            // The view is fetched from the recipes app and refilled, so its data is replaced on
            // each call.
            var recipeDetailsView = controller.GetView<SushiRecipesApp, RecipeDetailsView>();
            recipeDetailsView.PrepareRecipeDetails(data);

            // A null callback leaves any earlier CustomActionOnBack in place rather than clearing
            // it.
            if (customOnBack != null)
            {
                recipeDetailsView.CustomActionOnBack = customOnBack;
            }
            
            // Inside the recipes app the view is just shown; from any other app the recipes app is
            // opened on this view.
            if (controller.CurrentApp is SushiRecipesApp)
            {
                recipeDetailsView.Show(true);
            }
            else
            {
                controller.ForceOpenApp<SushiRecipesApp, RecipeDetailsView>();
            }
        }

        protected override void OnShowView()
        {
            base.OnShowView();

            // Tab choice: the stored tab for the pinned recipe, otherwise instructions when
            // offered, otherwise ingredients.
            int tabIndex = INGREDIENTS_TAB;
            if (IsCurrentDataPinned())
            {
                tabIndex = data.PinnedRecipeActiveTab;
            }
            else if (data.DisplayInstructionsTab)
            {
                // This is the tab id, not its position in availableTabs.
                tabIndex = INSTRUCTIONS_TAB;
            }

            // When SelectTab returns false the handler is called directly, so the lists are still
            // filled for the newly prepared data.
            if (!tabs.SelectTab(tabIndex))
            {
                TabsOnSelectedChanged();
            }
            
            UpdatePinIcon();
            UIUtils.RebuildAndDisable(generalLayoutGroup);
        }

        public override void TogglePinRecipe()
        {
            if (IsRecipePinned)
            {
                PhoneController.Me.UnpinCurrentElement();
            }
            else
            {
                // Stores the current tab before pinning so OnShowView can restore it for the
                // pinned recipe.
                data.PinnedRecipeActiveTab = tabs.SelectedIndex;
                PhoneController.Me.PinElement(data);
            }

            UpdatePinIcon();
        }

        private void UpdatePinIcon()
        {
            pinButton.SetPreset(IsRecipePinned ? 1 : 0, true);
        }

        public virtual void SetPinnedView(bool value)
        {
            // Disallow going back when "in-game" view.
            if (value)
            {
                CustomActionOnBack = null;
            }
            
            IsPinnedView = value;
            
            // Existing ingredient rows are switched here; rows spawned later get the state in
            // OnElementSpawned.
            for (var i = 0; i < ingredientsPanel.SpawnedElements.Count; i++)
            {
                ingredientsPanel.SpawnedElements[i].SetPinnedView(value);
            }
            
            foreach (var objectState in pinObjectStates)
            {
                if (objectState.changeActive)
                {
                    // E.g. normalActive true and pinnedActive false: the object is shown in the
                    // normal layout and hidden when pinned.
                    var setActive = (objectState.pinnedActive && value) ||
                                    (objectState.normalActive && !value);

                    objectState.rectTransform.gameObject.SetActive(setActive);

                    // An object turned off keeps its old position and size; these are applied only
                    // while it is active.
                    if (!setActive)
                    {
                        continue;
                    }
                }

                if (objectState.changePosition)
                {
                    objectState.rectTransform.anchoredPosition =
                        value ? objectState.pinnedAnchoredPosition : objectState.normalAnchoredPosition;
                }

                if (objectState.changeSize)
                {
                    objectState.rectTransform.sizeDelta =
                        value ? objectState.pinnedSizeDelta : objectState.normalSizeDelta;
                }
            }
        }

        private void Update()
        {
            // Nothing runs while the view is inactive or the input sequence minigame is active, so
            // the scroll position is not recorded then either.
            if (!Active || GUIKitchen.Me.sushi.InputSequenceMinigame.IsActive)
            {
                return;
            }

            // Saved every frame so PrepareRecipeDetails can restore it when this data is shown
            // again, e.g. via Back.
            data.ScrollPosition = scrollRect.verticalNormalizedPosition;
            
            // Pinned input applies only when the phone shows just its top bar; full view handling
            // needs a joystick.
            if (IsPinnedView && PhoneController.Me.State == PhoneController.PhoneState.OnlyTopBar)
            {
                HandlePinnedStateInput();
            }
            else if (PhoneController.Me.State == PhoneController.PhoneState.FullView && Game.Input.JoystickControl)
            {
                HandleFullViewJoystickInput();
            }
        }

        private void HandleFullViewJoystickInput()
        {
            // Only reached with joystick control, so the speed is the sensitivity times 0.025,
            // e.g. 40 gives 1.
            var speedMod = Game.Input.JoystickControl ? scrollRect.scrollSensitivity * 0.025f : scrollRect.scrollSensitivity;
            FakeCanvasPointer.ControlVerticalScroll(scrollRect.verticalScrollbar, speedMod, false, true);
            
            CheckTabsInput();
            ShowHintsForGamepad(ShouldShowAcceptButton(), true);
        }

        private void HandlePinnedStateInput()
        {
            if (Game.Input.JoystickControl)
            {
                CheckTabsInput();
            }
            else
            {
                CheckPinnedTabsKeyboardInput();
            }

            // Scrolling is skipped while any generic window is open.
            if (!GUIGenericWindow.AnyWindowActive)
            {
                var speedMod = Game.Input.JoystickControl ? scrollRect.scrollSensitivity * 0.025f : scrollRect.scrollSensitivity;
                FakeCanvasPointer.ControlVerticalScroll(scrollRect.verticalScrollbar, speedMod, false, true);
            }
        }

        private void CheckPinnedTabsKeyboardInput()
        {
            // Switching needs the other tab to be offered, e.g. on ingredients with instructions
            // hidden nothing happens.
            if ((tabs.SelectedIndex == INGREDIENTS_TAB && data.DisplayInstructionsTab)
                || (tabs.SelectedIndex == INSTRUCTIONS_TAB && data.DisplayIngredientsTab))
            {
                // Reads only the negative side of UITabs, passing the layout name as given.
                if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Negative, true, "switch_pizza_controllerLayout_R"))
                {
                    tabs.SelectNext(true);
                }
            }
        }

        private void CheckTabsInput()
        {
            if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Negative))
            {
                tabs.SelectPrevious(true);
            }
            else if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Positive))
            {
                tabs.SelectNext(true);
            }
        }

        private bool ShouldShowAcceptButton()
        {
            // The accept hint appears only on the ingredients tab while a clickable ingredient row
            // is selected.
            if (tabs.SelectedIndex != INGREDIENTS_TAB)
            {
                return false;
            }

            var selectedGameObject = EventSystem.current.currentSelectedGameObject;
            if (selectedGameObject == null)
            {
                return false;
            }

            if (!selectedGameObject.TryGetComponent(out GUIIngredientListElement ingredientElement))
            {
                return false;
            }

            return ingredientElement.Data.IsClickable;
        }
    }
}
