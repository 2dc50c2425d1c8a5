using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza
{
	/// <summary>
	/// Window where the player picks the pizzas of the custom menu. Each order of the current tier
	/// gets a recipe button; the buttons move between the available and selected holders, and
	/// closing the window stores the selection in the custom menu items manager.
	/// </summary>
	public class GUIPizzaCustomMenu : GUIGenericWindow
	{
		[Serializable]
		public class KeyUIElements
		{
			public Transform SelectedRecipesHolder;
			public Transform AvailableRecipesHolder;
		}

		[SerializeField] private KeyUIElements keyUIElements = new KeyUIElements();
		[SerializeField] private GUIPizzaCustomMenuRecipeButton recipeButtonPrefab;
		[SerializeField] private GUIPizzaCustomMenuAvailableRecipes availableRecipes;
		[SerializeField] private Button finalizeMenuButton;

		private readonly List<GUIPizzaCustomMenuRecipeButton> recipeButtons = new List<GUIPizzaCustomMenuRecipeButton>();
		private Action windowClosedAction;

		public List<PizzaOrderTemplate> SelectedRecipes { get; private set; } = new List<PizzaOrderTemplate>();

		protected override bool ShouldHideCursorForJoystick => true;

		/// <summary>
		/// Restores a saved menu; IDs that no drawable order has are dropped.
		/// </summary>
		public void LoadRecipes(List<int> recipesIDs)
		{
			SelectedRecipes = Game.Configurations.Pizza.Orders.GetOrderByID(recipesIDs ?? new List<int>());
			if (Game.Services.TryGetService(out PizzaService service) && service.CustomMenuService != null)
			{
				service.CustomMenuService.MenuItemsManager.SetMenu(SelectedRecipes.Select(r => r.OrderID).ToList());
			}
		}

		/// <summary>
		/// Opens the menu picker; onClosed runs once the player finalizes the menu.
		/// </summary>
		public void OpenWindow(Action onClosed)
		{
			windowClosedAction = onClosed;
			OpenWindow();
		}

		public override void OpenWindow()
		{
			base.OpenWindow();

			PizzaCustomMenuItemsManager itemsManager = null;
			if (Game.Services.TryGetService(out PizzaService service) && service.CustomMenuService != null)
			{
				itemsManager = service.CustomMenuService.MenuItemsManager;
				itemsManager.SetIsPickingMenuFinished(false);
			}

			BuildRecipeButtons(service, itemsManager);

			if (finalizeMenuButton != null)
			{
				finalizeMenuButton.onClick.RemoveListener(FinalizeMenu);
				finalizeMenuButton.onClick.AddListener(FinalizeMenu);
			}
		}

		public override void CloseWindow()
		{
			if (finalizeMenuButton != null)
			{
				finalizeMenuButton.onClick.RemoveListener(FinalizeMenu);
			}
			base.CloseWindow();
		}

		private void BuildRecipeButtons(PizzaService service, PizzaCustomMenuItemsManager itemsManager)
		{
			ClearRecipeButtons();
			if (recipeButtonPrefab == null || service == null || service.PlayerStats == null)
			{
				return;
			}

			var orders = Game.Configurations.Pizza.Orders.GetAllOrdersForTier(service.PlayerStats.GetPlayerTier());
			// Selected recipes that the current tier no longer offers are dropped from the menu.
			SelectedRecipes = SelectedRecipes.Where(s => orders.Any(o => o.OrderID == s.OrderID)).ToList();

			List<int> promotedIngredients = GetPromotedIngredients(itemsManager);

			foreach (var order in orders)
			{
				bool isSelected = SelectedRecipes.Any(s => s.OrderID == order.OrderID);
				Transform holder = isSelected ? keyUIElements.SelectedRecipesHolder : keyUIElements.AvailableRecipesHolder;
				var button = Instantiate(recipeButtonPrefab, holder);
				button.Set(order, keyUIElements, isSelected);
				button.SetIsRecipePromoted(order.IngredientsIDs.Any(promotedIngredients.Contains));
				if (availableRecipes != null)
				{
					button.RecipeSelected += availableRecipes.RecipeClicked;
				}
				recipeButtons.Add(button);
			}
		}

		/// <summary>
		/// Draws the promoted product and returns the IDs of its sliced forms, which are what order
		/// templates list as ingredients. Nothing is promoted when no product can be drawn.
		/// </summary>
		private List<int> GetPromotedIngredients(PizzaCustomMenuItemsManager itemsManager)
		{
			var result = new List<int>();
			if (itemsManager == null || Game.Configurations.Pizza.CustomMenuConfiguration == null)
			{
				return result;
			}

			int promotedProductID;
			try
			{
				promotedProductID = itemsManager.DrawRandomPromotedProducts();
			}
			catch (ArgumentOutOfRangeException)
			{
				return result;
			}

			foreach (var definition in Game.Configurations.Pizza.SlicedProducts.ReadOnlySlicedProductsCollection)
			{
				if (definition.ProductID != promotedProductID)
				{
					continue;
				}
				foreach (var data in definition.SlicedProductData)
				{
					result.Add(data.ProductID);
				}
			}
			return result;
		}

		private void ClearRecipeButtons()
		{
			foreach (var button in recipeButtons)
			{
				if (button != null)
				{
					if (availableRecipes != null)
					{
						button.RecipeSelected -= availableRecipes.RecipeClicked;
					}
					Destroy(button.gameObject);
				}
			}
			recipeButtons.Clear();
		}

		private void FinalizeMenu()
		{
			if (Game.Services.TryGetService(out PizzaService service) && service.CustomMenuService != null)
			{
				var itemsManager = service.CustomMenuService.MenuItemsManager;
				itemsManager.SetMenu(SelectedRecipes.Select(r => r.OrderID).ToList());
				itemsManager.SetIsPickingMenuFinished(true);
			}

			CloseWindow();

			var onClosed = windowClosedAction;
			windowClosedAction = null;
			onClosed?.Invoke();
		}
	}
}
