/*
 * Runs the phone app screen for one pizza recipe: its name, icon, pin toggle and ingredient list,
 * whose amounts follow the live contents of the dough mixer or the sauce machine. InitView finds
 * both machine containers and the decoration flow manager. OnShowView and OnHideView attach and
 * detach the container change events. PrepareRecipeDetails sets Recipe, and it must run before a
 * change event fires, because the handlers read Recipe. Update turns joystick input into list
 * scrolling each frame.
 */
namespace Pizza.GUI.PhoneUI;

using Baking;
using Baking.GUI.PhoneUI;
using Pizza.Decoration;
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI Pizza Recipe Details View")]
public class RecipeDetailsView : MobileAppView
{
    [Header("Pin Button")]
    [SerializeField] private Button pinButton;
    [SerializeField] private Image pinIcon;

    [Header("Recipe Data")]
    [SerializeField] private AutoLocalizedTextMeshProUGUI recipeNameLabel;
    [SerializeField] private Image recipeIconImage;
    [SerializeField] private Button backButton;

    /// <summary>
    /// Binds each (ingredient ID, amount) pair to one list element. UpdateTrackedIngredients
    /// matches elements to the given amounts by ID, and an element with no match gets 0. For
    /// example, displayed IDs {5, 7} with input {5: 2.0, 9: 1.0} show 2.0 for 5 and 0 for 7, while
    /// 9 is ignored because no element holds it.
    /// </summary>
    [Serializable] public class IngredientsUIList : UIContentPanel<RecipeDetailsView, TrackedIngredientsListElement, KeyValuePair<int, float>> {
        protected override void SetData(TrackedIngredientsListElement uiElement, KeyValuePair<int, float> dataElement) {
            uiElement.SetData(dataElement);
        }

        public void UpdateTrackedIngredients(Dictionary<int,float> ingredients) {
            foreach(TrackedIngredientsListElement element in DisplayedElements)
            {
                bool foundContainingBaseIngredient = false;
				foreach (KeyValuePair<int,float> ingredient in ingredients)
				{
					if(ingredient.Key == element.IngredientID)
					{
                        element.UpdateTrackedValue(ingredient.Value);
						foundContainingBaseIngredient = true;
						break;
					}
				}

				if(!foundContainingBaseIngredient)
				{
					element.UpdateTrackedValue(0.0f);
				}
			}
        }
    }

    [Header("Ingredients List View")]
    [SerializeField] private IngredientsUIList ingredientsList;

    [SerializeField] private Animator wrongIngredientAnimator;
    /// <summary>
    /// Must match a bool parameter name in wrongIngredientAnimator's controller.
    /// </summary>
    [SerializeField] private string animbool_WrongIngredient = "WrongIngredient";

    [Header("Scroll Rect Settings")]
    [Tooltip("Vertical scroll view for recipes")]
    [SerializeField] private ScrollRect scrollView;
    [Tooltip("Joystick scrolling speed multiplier")]
    [Range(0.1f, 10.0f)]
    [SerializeField] private float scrollSpeed = 1.0f;

    /// <summary>
    /// Looked up once in InitView if still null; Update uses it without a null check.
    /// </summary>
    PizzaDecorationFlowManager pizzaDecorationFlowManager = null;

    public PizzaRecipeBase Recipe { get; private set; }
    /// <summary>
    /// Compares Recipe with the phone's pinned element, so pinning another element makes this
    /// false.
    /// </summary>
    public bool RecipeIsPinned => PhoneController.Me.PinnedElement == Recipe;
    public PizzaDoughMachineMixerContainer DoughContainer { get; private set; }
    public PizzaSauceMachineContainer SauceContainer { get; private set; }

    protected override void InitView()
    {
        base.InitView();

        pinButton.onClick.AddListener(TogglePinRecipe);

        // With the null-conditional chain, a missing service leaves these properties null, yet
        // OnShowView subscribes to both without checks.
        DoughContainer = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDoughMachineMixerContainer>();
        SauceContainer = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaSauceMachine>().Container;

        if (pizzaDecorationFlowManager == null)
        {
            pizzaDecorationFlowManager = FindObjectOfType<PizzaDecorationFlowManager>();
        }
    }

    protected override void OnShowView() {
        base.OnShowView();
        
        // Each handler returns at once unless Recipe has the matching type, so only one of the two
        // refreshes the list.
        DoughContainer.OnIngredientsModified += UpdateViewForDoughRecipe;
        SauceContainer.IngredientsChanged += UpdateViewForSauceRecipe;
    }

    protected override void OnHideView() {
        // Removes the same handlers added in OnShowView, so repeated show and hide cycles don't
        // stack subscriptions.
        DoughContainer.OnIngredientsModified -= UpdateViewForDoughRecipe;
        SauceContainer.IngredientsChanged -= UpdateViewForSauceRecipe;

        base.OnHideView();
    }

    public override void TogglePinRecipe()
    {
        if (RecipeIsPinned) { PhoneController.Me.UnpinCurrentElement(); }
        else { PhoneController.Me.PinElement(Recipe); }

        // Runs after the toggle, so the icon shows the new pin state.
        UpdatePinIcon();
    }

    public void SetBackButtonClickAction(UnityEngine.Events.UnityAction action) {
        // Clears earlier actions so a click runs only the latest one.
        backButton.onClick.RemoveAllListeners();
        backButton.onClick.AddListener(action);
    }

    void UpdatePinIcon()
    {
        // The icon is visible only while the recipe is not pinned.
        pinIcon.gameObject.SetActive(!RecipeIsPinned);
    }

    public void PrepareRecipeDetails(PizzaRecipeBase recipe)
    {
        Recipe = recipe;

        UpdatePinIcon();

        recipeNameLabel.text = recipe.RecipeNameLocID;
        // A failing icon assignment is logged and does not stop the rest of the setup.
        try
        {
            recipeIconImage.sprite = recipe.RecipeIcon;
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        // Rebuilds the list from the recipe's base quantities, which sets the element IDs that
        // later tracking can update.
        ingredientsList.UpdateView(recipe.GetBaseIngredientQuantities().ToList());

        // Fills in the first tracked values from the matching machine; other recipe types keep the
        // list as built.
        switch (recipe.RecipeType)
        {
            case PizzaRecipeType.DoughRecipe:
                UpdateViewForDoughRecipe();
                break;
            case PizzaRecipeType.SauceRecipe:
                UpdateViewForSauceRecipe();
                break;
            default:
                break;
        }
    }

    public void UpdateViewForDoughRecipe()
    {
        if (Recipe.RecipeType != PizzaRecipeType.DoughRecipe) { return; }

        // Container contents are added onto the virtual stats. For example, virtual {3: 1.5} plus
        // contents {3: 0.5, 8: 2} gives {3: 2.0, 8: 2}. ToDictionary throws if two virtual stats
        // share a productID.
        var doughContainerDict = ContainerHelpers.TransformContentsToIngredientsQuantitiesCollection(DoughContainer);
        // Used only to count the ProductPart movables, so a smaller count than all movables shows
        // a non-ProductPart item.
        var mixerProductParts = DoughContainer.MovablesRecursive.Where(x => x is ProductPart).Select(x => x as ProductPart).Where(x => x != null).ToList();
        var virtualProductPartStatsDict = DoughContainer.virtualProductPartStats.Select(x => (x.productID, x.quantity)).ToList().ToDictionary(x => x.Item1, x => x.Item2);

        foreach (KeyValuePair<int, float> pair in doughContainerDict)
        {
            if (virtualProductPartStatsDict.ContainsKey(pair.Key))
            {
                virtualProductPartStatsDict[pair.Key] += pair.Value;
            }
            else
            {
                virtualProductPartStatsDict.Add(pair.Key, pair.Value);
            }
        }

        bool wrongIngredientFound = false;

        // First check if there is a movable in the mixer that is not a product part.
        if (mixerProductParts.Count != DoughContainer.MovablesRecursive.Count)
        {
            wrongIngredientFound = true;
        } // If there is not, check for ingredients that are not part of the recipe.
        else if (virtualProductPartStatsDict.Keys.Any(x => x != (Constants.Me?.fluidInfos?.MixtureID ?? 103) && !Recipe.GetIngredients().Keys.Contains(x)))
        { 
            wrongIngredientFound = true;
        }

        // Show messages and the red X mark when the answer is wrong.
        ToggleWrongIngredientInfo(wrongIngredientFound);

        // Refresh UI.
        ingredientsList.UpdateTrackedIngredients(virtualProductPartStatsDict);
    }

    public void UpdateViewForSauceRecipe()
    {
        if (Recipe.RecipeType != PizzaRecipeType.SauceRecipe) { return;  }

        // The new dictionary is a copy, so the list gets a snapshot and not the container's live
        // collection.
        var machineSauces = new Dictionary<int, float>(SauceContainer.CurrentIngredients);
        bool wrongIngredientFound = false;

        // Unlike the dough check, no ID is exempt here: any sauce not in the recipe sets the
        // warning.
        if (machineSauces.Keys.Any(x => !Recipe.GetIngredients().Keys.Contains(x)))
        {
            wrongIngredientFound = true;
        }

        // Show messages and the red X mark when the answer is wrong.
        ToggleWrongIngredientInfo(wrongIngredientFound);

        // Refresh UI.
        ingredientsList.UpdateTrackedIngredients(machineSauces);
    }

    /// <summary>
    /// Toggles the visibility of the red X warning mark.
    /// </summary>
    private void ToggleWrongIngredientInfo(bool wrongIngredientInMixer)
    {
        wrongIngredientAnimator.SetBool(animbool_WrongIngredient, wrongIngredientInMixer);
    }

    void Update()
    {
        // True while topping input or the decoration view is active; scrolling and gamepad hints
        // then stop.
        var mixerBusy = pizzaDecorationFlowManager.PizzaDecorationViewController.CurrentInputSystem is PizzaDecorationToppingComponent || pizzaDecorationFlowManager.CurrentDecorationView is PizzaDecorationViewController;
        // Allows control when no generic window is open, or when this view itself is active.
        var isWindowActive = !CS.GUI.GUIGenericWindow.AnyWindowActive || Active;

        if (!mixerBusy && isWindowActive)
        {
            // The last argument tells whether the phone is in full view.
            FakeCanvasPointer.ControlVerticalScroll(scrollView.verticalScrollbar, scrollSpeed, PhoneController.Me.State == PhoneController.PhoneState.FullView);

            if (Game.Input.JoystickControl)
            {
                ShowHintsForGamepad(false, false, false, "");

                // With only the top bar showing, the virtual cursor is hidden.
                if (PhoneController.Me.State == PhoneController.PhoneState.OnlyTopBar)
                {
                    PhoneController.Me.VirtualCursor.Hide();
                }
            }
        }
    }
}
