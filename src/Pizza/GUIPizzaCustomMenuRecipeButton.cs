/*
 * A selectable recipe entry for the custom pizza menu. Set stores the order template, the holder
 * transforms and the starting selection, then fills the dough, sauce and ingredient icons. A click
 * flips IsSelected and moves the button between the available and selected holders. It then raises
 * StateChanged with an index built from IsSelected and IsPromoted, and RecipeSelected with the new
 * value. Hovering the info handler sizes the tooltip, fills its cells by the same rules as the
 * icons and reparents it under the menu root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using DG.Tweening;
using Pizza.Configuration;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Pizza
{
	public class GUIPizzaCustomMenuRecipeButton : Selectable
	{
		/// <summary>
		/// The category names are matched as substrings against the configured random-category
		/// names. Lowercased and appended to the prefix, they form localization keys, for example
		/// "dlc_pizza_random_dough".
		/// </summary>
		public const string RANDOM_DOUGH_CATEGORY_NAME = "Dough";
		public const string RANDOM_SAUCE_CATEGORY_NAME = "Sauce";
		public const string RANDOM_RECIPE_ELEMENT_PREFIX = "dlc_pizza_random_";
		/// <summary>
		/// The tooltip height is the base plus one row for every two ingredients, rounded up. For
		/// example, 5 ingredients give 96 + 60 * 3 = 276.
		/// </summary>
		private const float BASE_TOOLTIP_HEIGHT = 96;
		private const float TOOLTIP_HEIGHT_PER_ELEMENT = 60;
		
		/// <summary>
		/// RecipeSelected fires after every toggle with the new IsSelected value. StateChanged
		/// carries a UIElementsStates value as an int. RecipeDeselected fires only from
		/// HandleRecipeDeselection.
		/// </summary>
		public Action<GUIPizzaCustomMenuRecipeButton, bool> RecipeSelected;
		public Action<int> StateChanged;
		public Action RecipeDeselected;
		
		[SerializeField] private AutoLocalizedTextMeshProUGUI recipeName;
		[SerializeField] private Button addRecipeButton;
		[SerializeField] private Button removeRecipeButton;
		[SerializeField] private float baseYOffset;
		[SerializeField] private Image highlightImage;
		[SerializeField] private GUIPizzaCustomMenuButtonTooltipHandler infoTooltipHandler;
		
		[SerializeField] private Image doughIcon;
		[SerializeField] private Image sauceIcon;
		[SerializeField] private List<Image> ingredientIcons;

		[SerializeField] private GUITooltipHandlerTextDisplayer doughTooltip;
		[SerializeField] private GUITooltipHandlerTextDisplayer sauceTooltip; 
		[SerializeField] private List<GUITooltipHandlerTextDisplayer> tooltipHandlers;
		
		[SerializeField] private GameObject tooltipHolderGO;
		/// <summary>
		/// The colour used for icons and cells that stand for a random choice; fixed products are
		/// shown in white.
		/// </summary>
		[SerializeField] private Color randomProductTint;

		private RectTransform tooltipHolderRect;
		private RectTransform myRect;
		private RectTransform myParentRect;
		/// <summary>
		/// Comes from Set. SelectRecipe and DeselectRecipe reparent into these holders, so Set must
		/// run before any click.
		/// </summary>
		private GUIPizzaCustomMenu.KeyUIElements keyUIElements;
		private Transform tooltipParentWhenEnabled;

		public PizzaOrderTemplate OrderTemplate { get; private set; }
		public GUIPizzaCustomMenuButtonTooltipHandler InfoTooltipHandler => infoTooltipHandler;
		/// <summary>
		/// Uses activeInHierarchy, so this is false whenever an ancestor of the tooltip is
		/// inactive.
		/// </summary>
		public bool IsTooltipShown => tooltipHolderGO.activeInHierarchy;
		public bool IsSelected { get; private set; }
		public bool IsPromoted { get; private set; }

		/// <summary>
		/// Caches, once, the rects that SetRectPosition reads.
		/// </summary>
		protected override void Start()
		{
			tooltipHolderRect = tooltipHolderGO.transform as RectTransform;
			Transform myTransform = transform;
			myRect = myTransform as RectTransform;
			myParentRect = myTransform.parent as RectTransform;
		}
		
		/// <summary>
		/// The menu root is captured on every enable. OnDisable removes the button and controller
		/// subscriptions added here, so repeated enable and disable cycles don't double them.
		/// </summary>
		protected override void OnEnable()
		{
			tooltipParentWhenEnabled = GUIKitchen.Me.PizzaCustomMenu.transform;
			base.OnEnable();
			
			infoTooltipHandler.InjectHoverAction(HandleMoreInfoHover);
			infoTooltipHandler.InjectHoverExitAction(HandleMoreInfoHoverExit);
			addRecipeButton.onClick.AddListener(ButtonClicked);
			removeRecipeButton.onClick.AddListener(HandleRecipeDeselection);
			Game.Input.OnControllerChanged += InputOnOnControllerChanged;
		}

		protected override void OnDisable()
		{
			addRecipeButton.onClick.RemoveListener(ButtonClicked);
			removeRecipeButton.onClick.RemoveListener(HandleRecipeDeselection);
			Game.Input.OnControllerChanged -= InputOnOnControllerChanged;
			
			base.OnDisable();
		}

		/// <summary>
		/// Toggles through ButtonClicked and only then raises RecipeDeselected, so StateChanged and
		/// RecipeSelected have already fired.
		/// </summary>
		public void HandleRecipeDeselection()
		{
			ButtonClicked();
			RecipeDeselected?.Invoke();
		}
		
		/// <summary>
		/// Losing selection also hides the info tooltip, by sending a pointer exit with no event
		/// data.
		/// </summary>
		public override void OnDeselect(BaseEventData eventData)
		{
			infoTooltipHandler.OnPointerExit(null);
			base.OnDeselect(eventData);
		}
		
		/// <summary>
		/// When the input device changes, this drops focus and the highlight so neither stays shown
		/// from the previous device.
		/// </summary>
		private void InputOnOnControllerChanged(ControllerType newType)
		{
			OnDeselect(null);
			highlightImage.enabled = false;
		}

		/// <summary>
		/// Hides the tooltip and puts it back under this button, undoing the reparent done on
		/// hover.
		/// </summary>
		private void HandleMoreInfoHoverExit()
		{
			tooltipHolderGO.SetActive(false);
			tooltipHolderGO.transform.SetParent(transform);
		}

		/// <summary>
		/// StateChanged fires before the icons are assigned. IsPromoted is not reset here, so a
		/// reused button keeps its promotion state.
		/// </summary>
		public void Set(PizzaOrderTemplate targetTemplate, GUIPizzaCustomMenu.KeyUIElements uiElements, bool isAlreadySelected)
		{
			OrderTemplate = targetTemplate;
			keyUIElements = uiElements;
			IsSelected = isAlreadySelected;
			StateChanged?.Invoke(GetDesiredUIState());
			AssignUIValues();
		}

		/// <summary>
		/// Selection and parent change first, so both events see the new value. For example, a
		/// selected button moves to AvailableRecipesHolder and reports false.
		/// </summary>
		public void ButtonClicked()
		{
			if (IsSelected) DeselectRecipe();
			else SelectRecipe();

			highlightImage.enabled = false;
			StateChanged?.Invoke(GetDesiredUIState());
			RecipeSelected?.Invoke(this, IsSelected);
		}

		private void SelectRecipe()
		{
			IsSelected = true;
			
			transform.SetParent(keyUIElements.SelectedRecipesHolder);
		}

		private void DeselectRecipe()
		{
			IsSelected = false;
			
			transform.SetParent(keyUIElements.AvailableRecipesHolder);
		}

		/// <summary>
		/// The tooltip is sized and positioned while still under this button. SetParent then keeps
		/// its world position, so it stays in place while leaving the button's hierarchy.
		/// </summary>
		private void HandleMoreInfoHover()
		{
			tooltipHolderGO.SetActive(true);
			tooltipHolderRect.sizeDelta = new Vector2(tooltipHolderRect.sizeDelta.x,
				BASE_TOOLTIP_HEIGHT + TOOLTIP_HEIGHT_PER_ELEMENT * Mathf.CeilToInt(OrderTemplate.GetIngredientsCount() / 2f));

			SetIngredientsDataCells(OrderTemplate, infoTooltipHandler.IngredientsDataCells, infoTooltipHandler.doughDataCell, infoTooltipHandler.sauceDataCell);
			SetRectPosition();
			tooltipHolderGO.transform.SetParent(tooltipParentWhenEnabled);
		}

		/// <summary>
		/// Resets the tooltip's y to baseYOffset. If the button's absolute y, plus the tooltip
		/// height, minus the parent's anchored y, exceeds the camera height minus the tooltip
		/// height, the tooltip is shifted up by its own height. For example, a 276-high tooltip on
		/// a 1080-pixel camera shifts once that sum passes 804.
		/// </summary>
		private void SetRectPosition()
		{
			tooltipHolderRect.anchoredPosition = new Vector2(tooltipHolderRect.anchoredPosition.x, baseYOffset);
			if (Mathf.Abs(myRect.anchoredPosition.y) + tooltipHolderRect.sizeDelta.y - myParentRect.anchoredPosition.y > FpsCamera.Me.normalCamera.pixelRect.height - tooltipHolderRect.sizeDelta.y)
			{
				var anchoredPosition = tooltipHolderRect.anchoredPosition;
				tooltipHolderRect.anchoredPosition = new Vector2(anchoredPosition.x, anchoredPosition.y + tooltipHolderRect.sizeDelta.y);
			}
		}

		public void SetIsRecipePromoted(bool desiredValue)
		{
			IsPromoted = desiredValue;
			StateChanged?.Invoke(GetDesiredUIState());
		}
		
		/// <summary>
		/// The text receives the raw localization ID, not a Localization.Get result.
		/// </summary>
		private void AssignUIValues()
		{
			recipeName.text = OrderTemplate.LocalizationId;
			SetDataForIngredient(OrderTemplate, randomProductTint);
		}

		/// <summary>
		/// Maps the two flags to an index: promoted and selected gives 3, promoted only 2, selected
		/// only 1, and neither 0.
		/// </summary>
		private int GetDesiredUIState()
		{
			if (IsPromoted)
			{
				if (IsSelected) return (int)UIElementsStates.RecipeSelectedPromoted;
				return (int)UIElementsStates.RecipeAvailablePromoted;
			}
			
			if (IsSelected) return (int)UIElementsStates.RecipeSelected;
			return (int)UIElementsStates.RecipeAvailable;
		}

		/// <summary>
		/// The member order sets the ints sent through StateChanged, so reordering changes what
		/// listeners receive.
		/// </summary>
		private enum UIElementsStates
		{
			RecipeAvailable,
			RecipeSelected,
			RecipeAvailablePromoted,
			RecipeSelectedPromoted
		}

		/// <summary>
		/// A dough or sauce with exactly one acceptable recipe shows that recipe in white; zero or
		/// several show the random-category icon in the tint. Two or more ingredient IDs take the
		/// fixed branch; fewer read random categories from IngredientsCategoriesMasks.
		/// </summary>
		private void SetDataForIngredient(PizzaOrderTemplate sourceOrderTemplate, Color desiredTint)
		{
			int numberOfFreeImages = ingredientIcons.Count;
			int ingredientsCount = sourceOrderTemplate.IngredientsIDs.Count;
			
			// Returns before any icon changes if there is no pizza service or recipe manager, or
			// the icons can't hold every ingredient.
			if (CanAssignValues(numberOfFreeImages, sourceOrderTemplate, out PizzaService service,
				out PizzaRecipeBase dough, out PizzaRecipeBase sauce) == false) return;
			
			var pizzaOrdersConfiguration = Game.Configurations.Pizza.Orders;

			if (sourceOrderTemplate.AcceptableDoughRecipes.Count == 1)
			{
				doughIcon.sprite = dough.RecipeIcon;
				doughIcon.color = Color.white;
				doughTooltip.SetDesiredText(dough.RecipeNameLocID);
			}
			else
			{
				// Takes the first category whose name contains "Dough". If none matches, the
				// sprite becomes null.
				Sprite doughRandomSprite = pizzaOrdersConfiguration.RandomProductCategoryNameIconPairs
					.FirstOrDefault(x => x.CategoryName.Contains(RANDOM_DOUGH_CATEGORY_NAME))?.CategoryIcon;
				doughIcon.sprite = doughRandomSprite;
				doughIcon.color = desiredTint;
				doughTooltip.SetDesiredText($"{RANDOM_RECIPE_ELEMENT_PREFIX}{RANDOM_DOUGH_CATEGORY_NAME.ToLower()}");
			}

			if (sourceOrderTemplate.AcceptableSauceRecipes.Count == 1)
			{
				sauceIcon.sprite = sauce.RecipeIcon;
				sauceIcon.color = Color.white;
				sauceTooltip.SetDesiredText(sauce.RecipeNameLocID);
			}
			else
			{
				Sprite sauceRandomSprite = pizzaOrdersConfiguration.RandomProductCategoryNameIconPairs
					.FirstOrDefault(x => x.CategoryName.Contains(RANDOM_SAUCE_CATEGORY_NAME))?.CategoryIcon;
				sauceIcon.sprite = sauceRandomSprite;
				sauceIcon.color = desiredTint;
				sauceTooltip.SetDesiredText($"{RANDOM_RECIPE_ELEMENT_PREFIX}{RANDOM_SAUCE_CATEGORY_NAME.ToLower()}");
			}
			
			List<ProductGroup> requiredIngredients = RetrieveRequiredIngredients(sourceOrderTemplate);

			
			// For example, a template with one ingredient ID takes the random branch, which
			// ignores IngredientsIDs and reads only the category masks.
			if (ingredientsCount >= 2)
			{
				HandleRegularPizzaIngredients(numberOfFreeImages, ingredientsCount, requiredIngredients);
			}
			else
			{
				HandleRandomPizzaIngredients(sourceOrderTemplate, desiredTint);
			}
		}

		/// <summary>
		/// Each mask string is both the substring searched for in category names and, lowercased
		/// after the prefix, the tooltip key.
		/// </summary>
		private void HandleRandomPizzaIngredients(PizzaOrderTemplate sourceOrderTemplate, Color desiredTint)
		{
			var requiredRandomIngredients = sourceOrderTemplate.IngredientsCategoriesMasks;
			int requiredRandomIngredientsCount = requiredRandomIngredients.Count;
			
			var pizzaOrdersConfiguration = Game.Configurations.Pizza.Orders;
			
			// The loop runs over every icon slot, so icons past the mask count are hidden. If
			// there are more masks than tooltip handlers, indexing throws.
			for (int i = 0; i < ingredientIcons.Count; i++)
			{
				bool validRequiredIngredientsIndex = i < requiredRandomIngredientsCount;

				ingredientIcons[i].gameObject.SetActive(validRequiredIngredientsIndex);
				// A null mask leaves its slot visible with the sprite and text it already had.
				if (validRequiredIngredientsIndex == false || requiredRandomIngredients[i] == null) continue;

				
				Sprite iconSprite = pizzaOrdersConfiguration.RandomProductCategoryNameIconPairs
					.FirstOrDefault(x => x.CategoryName.Contains(requiredRandomIngredients[i]))?.CategoryIcon;
			
				ingredientIcons[i].sprite = iconSprite;
				ingredientIcons[i].color = desiredTint;
				tooltipHandlers[i].SetDesiredText($"{RANDOM_RECIPE_ELEMENT_PREFIX}{requiredRandomIngredients[i].ToLower()}");
			}
		}

		/// <summary>
		/// Each visible slot shows its product's icon in white, with the tooltip key "product_"
		/// plus the product id. Slots at or past ingredientsCount are hidden.
		/// </summary>
		private void HandleRegularPizzaIngredients(int numberOfFreeImages, int ingredientsCount, List<ProductGroup> requiredIngredients)
		{
			for (int i = 0; i < numberOfFreeImages; i++)
			{
				bool validRequiredIngredientsIndex = i < ingredientsCount;
				ingredientIcons[i].gameObject.SetActive(validRequiredIngredientsIndex);
				
				// A null product entry leaves its slot visible with its earlier content.
				if (validRequiredIngredientsIndex == false || requiredIngredients[i] == null) continue;

				ingredientIcons[i].sprite = requiredIngredients[i].icon;
				ingredientIcons[i].color = Color.white;
				tooltipHandlers[i].SetDesiredText("product_" + requiredIngredients[i].id);
			}
		}

		/// <summary>
		/// The dough and sauce are the recipes for the first acceptable ID of each, looked up by
		/// recipe type; callers use them only when true is returned. For example, 6 ingredients
		/// with 5 slots logs a warning and returns false.
		/// </summary>
		private bool CanAssignValues(int numberOfFreeImages, PizzaOrderTemplate sourceTargetTemplate,
			out PizzaService service, out PizzaRecipeBase dough, out PizzaRecipeBase sauce)
		{
			dough = null;
			sauce = null;
			int ingredientsCount = sourceTargetTemplate.GetIngredientsCount();

			if (Game.Services.TryGetService(out service) == false || service.RecipesManager == null) return false;

			if (ingredientsCount > numberOfFreeImages)
			{
				Debug.LogWarning("Too few available icon slots to display all ingredients, early return");
				return false;
			}
			
			// On an empty list, FirstOrDefault passes the default ID. Callers read dough and sauce
			// only when exactly one recipe is listed.
			dough = service.RecipesManager.GetRecipe(PizzaRecipeType.DoughRecipe, sourceTargetTemplate.AcceptableDoughRecipes.FirstOrDefault());
			sauce = service.RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe, sourceTargetTemplate.AcceptableSauceRecipes.FirstOrDefault());
			return true;
		}

		/// <summary>
		/// Applies the same single-versus-random rules as SetDataForIngredient to the tooltip
		/// cells. Capacity is checked against the cell count, and the tint comes from
		/// randomProductTint.
		/// </summary>
		private void SetIngredientsDataCells(PizzaOrderTemplate sourceOrderTemplate,
			IReadOnlyList<GUIPizzaCustomMenuButtonIngredientCell> targetDataCells, GUIPizzaCustomMenuButtonIngredientCell doughDataCell,
			GUIPizzaCustomMenuButtonIngredientCell sauceDataCell)
		{
			int numberOfFreeImages = targetDataCells.Count;
			int ingredientsCount = sourceOrderTemplate.IngredientsIDs.Count;
			
			if (CanAssignValues(numberOfFreeImages, sourceOrderTemplate, out PizzaService service,
				out PizzaRecipeBase dough, out PizzaRecipeBase sauce) == false) return;
			var pizzaOrdersConfiguration = Game.Configurations.Pizza.Orders;
			
			if (sourceOrderTemplate.AcceptableDoughRecipes.Count == 1)
			{
				doughDataCell.SetData(dough.RecipeIcon, dough.RecipeName, Color.white);
			}
			else
			{
				Sprite doughRandomSprite = pizzaOrdersConfiguration.RandomProductCategoryNameIconPairs
					.FirstOrDefault(x => x.CategoryName.Contains(RANDOM_DOUGH_CATEGORY_NAME))?.CategoryIcon;
				doughDataCell.SetData(doughRandomSprite, Localization.Get(RANDOM_RECIPE_ELEMENT_PREFIX + RANDOM_DOUGH_CATEGORY_NAME.ToLower()),
					randomProductTint);
			}

			if (sourceOrderTemplate.AcceptableSauceRecipes.Count == 1)
			{
				sauceDataCell.SetData(sauce.RecipeIcon, sauce.RecipeName, Color.white);
			}
			else
			{
				Sprite sauceRandomSprite = pizzaOrdersConfiguration.RandomProductCategoryNameIconPairs
					.FirstOrDefault(x => x.CategoryName.Contains(RANDOM_SAUCE_CATEGORY_NAME))?.CategoryIcon;
				sauceDataCell.SetData(sauceRandomSprite, Localization.Get(RANDOM_RECIPE_ELEMENT_PREFIX + RANDOM_SAUCE_CATEGORY_NAME.ToLower()),
					randomProductTint);
			}
			
			if (ingredientsCount >= 2)
			{
				HandleRegularPizzaIngredients(targetDataCells, sourceOrderTemplate);
			}
			else
			{
				HandleRandomPizzaIngredients(targetDataCells, sourceOrderTemplate);
			}
		}
		
		private void HandleRandomPizzaIngredients(IReadOnlyList<GUIPizzaCustomMenuButtonIngredientCell> targetDataCells, PizzaOrderTemplate sourceOrderTemplate)
		{
			var requiredRandomIngredients = sourceOrderTemplate.IngredientsCategoriesMasks;
			int requiredRandomIngredientsCount = requiredRandomIngredients.Count;
			
			var pizzaOrdersConfiguration = Game.Configurations.Pizza.Orders;
			
			for (int i = 0; i < targetDataCells.Count; i++)
			{
				bool validRequiredIngredientsIndex = i < requiredRandomIngredientsCount;

				targetDataCells[i].gameObject.SetActive(validRequiredIngredientsIndex);
				if (validRequiredIngredientsIndex == false || requiredRandomIngredients[i] == null) continue;

				
				Sprite iconSprite = pizzaOrdersConfiguration.RandomProductCategoryNameIconPairs
					.FirstOrDefault(x => x.CategoryName.Contains(requiredRandomIngredients[i]))?.CategoryIcon;
			
				targetDataCells[i].SetData(iconSprite, Localization.Get(RANDOM_RECIPE_ELEMENT_PREFIX + requiredRandomIngredients[i].ToLower()),
					randomProductTint);
			}
		}
		
		/// <summary>
		/// The loop bound is the resolved list length, which matches IngredientsIDs.Count. Cells
		/// beyond it are hidden.
		/// </summary>
		private void HandleRegularPizzaIngredients(IReadOnlyList<GUIPizzaCustomMenuButtonIngredientCell> targetDataCells,
			PizzaOrderTemplate sourceOrderTemplate)
		{
			List<ProductGroup> requiredIngredients = RetrieveRequiredIngredients(sourceOrderTemplate);

			int availableImagesCount = requiredIngredients.Count;
			for (int i = 0; i < targetDataCells.Count; i++)
			{
				bool validRequiredIngredientsIndex = i < availableImagesCount;

				targetDataCells[i].gameObject.SetActive(validRequiredIngredientsIndex);

				if (validRequiredIngredientsIndex == false) continue;

				ProductGroup producGroup = requiredIngredients[i];
				if (producGroup == null) continue;
				
				targetDataCells[i].SetData(producGroup.icon, Localization.Get("product_" + producGroup.id), Color.white);
			}
		}
		
		/// <summary>
		/// Looks up each ingredient ID in order, adding one entry per ID so that indices line up
		/// with icon slots and cells. A duplicate ID appears twice.
		/// </summary>
		public static List<ProductGroup> RetrieveRequiredIngredients(PizzaOrderTemplate localTargetTemplate)
		{
			List<ProductGroup> requiredIngredients = new List<ProductGroup>();
			for (int i = 0; i < localTargetTemplate.IngredientsIDs.Count; i++)
			{
				ProductGroup requiredIngredient =
					Game.Configurations.Common.Products.GetProductByID(localTargetTemplate.IngredientsIDs[i]);
				requiredIngredients.Add(requiredIngredient);
			}

			return requiredIngredients;
		}
	}
}
