using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[AddComponentMenu("Ingredient Info Simple")]
public class IngredientPanelSimple : UIBehaviour
{
	[SerializeField] private AutoLocalizedTextMeshProUGUI descriptionLabel;
	[SerializeField] private Image ingredientIcon;

	private Selectable selectable;

	public Selectable Selectable => selectable ?? (selectable = GetComponent<Selectable>());


	public virtual void SetData(IngredientUIData ingredientData)
	{
		if (descriptionLabel != null)
		{
			descriptionLabel.text = ingredientData.LocID;
		}

		if (ingredientIcon != null)
		{
			ingredientIcon.sprite = ingredientData.Icon;
			// The image is hidden when there is no sprite, so an empty white box is not drawn.
			ingredientIcon.enabled = ingredientData.Icon != null;
			ingredientIcon.color = ingredientData.IconColor;
		}
	}


	[Serializable]
	public struct IngredientUIData
	{
		public string LocID { get; set; }
		public Sprite Icon { get; set; }
		public Color IconColor { get; set; }
		public float Quantity { get; private set; }
		public float QuantityTopRange { get; private set; }
		public ProductQuantityType QuantityType { get; private set; }
		public int PieceCount { get; private set; }

		/// <summary>
		/// Set ingredient UI data without quantity.
		/// </summary>
		/// <param name="ingredientProductGroup">Ingredient group.</param>
		public IngredientUIData(ProductGroup ingredientProductGroup)
		{
			// Every ProductGroup constructor throws on null, because the ID and icon are read from
			// the group.
			if (ingredientProductGroup == null)
				throw new InvalidDataSourceException("Cannot convert null to ingredient data.");

			// The localization key is built as "product_" plus the group id, so group 7 gives
			// "product_7".
			LocID = "product_" + ingredientProductGroup.id;

			PresentationUtils.GetIcon(ingredientProductGroup, out Sprite icon, out _);
			Icon = icon;

			Quantity = 0f;
			QuantityTopRange = 0f;
			QuantityType = ProductQuantityType.GKg;
			PieceCount = 0;
			IconColor = Color.white;
		}

		/// <summary>
		/// Set ingredient UI data without quantity.
		/// </summary>
		/// <param name="locID">Ingredient name for description and tooltips</param>
		/// <param name="icon">Ingredient icon</param>
		/// <param name="iconColor">Ingredient icon color</param>
		public IngredientUIData(string locID, Sprite icon, Color iconColor)
		{
			LocID = locID;

			Icon = icon;

			Quantity = 0f;
			QuantityTopRange = 0f;
			QuantityType = ProductQuantityType.GKg;
			PieceCount = 0;
			IconColor = iconColor;
		}

		/// <summary>
		/// Set ingredient UI data with target quantity.
		/// </summary>
		/// <param name="locID">Ingredient name for description and tooltips</param>
		/// <param name="icon">Ingredient icon</param>
		/// <param name="iconColor">Ingredient icon color</param>
		public IngredientUIData(string locID, Sprite icon, Color iconColor, float targetQuantity)
		{
			LocID = locID;

			Icon = icon;

			Quantity = targetQuantity;
			QuantityTopRange = 0f;
			QuantityType = ProductQuantityType.GKg;
			PieceCount = 0;
			IconColor = iconColor;
		}

		/// <summary>
		/// Set ingredient UI data with associated quantity.
		/// </summary>
		/// <param name="ingredientProductGroup">Ingredient group.</param>
		/// <param name="quantity">Small quantity for range.</param>
		public IngredientUIData(ProductGroup ingredientProductGroup, float quantity)
		{
			if (ingredientProductGroup == null)
				throw new InvalidDataSourceException("Cannot convert null to ingredient data.");

			LocID = "product_" + ingredientProductGroup.id;

			PresentationUtils.GetIcon(ingredientProductGroup, out Sprite icon, out _);
			Icon = icon;

			Quantity = quantity;
			QuantityTopRange = 0f;
			// Liquids are shown in millilitres and everything else in grams or kilograms.
			QuantityType = ingredientProductGroup.type == ProductType.Liquid ? ProductQuantityType.MlL : ProductQuantityType.GKg;
			PieceCount = 0;
			IconColor = Color.white;
		}

		/// <summary>
		/// Set ingredient UI data with associated quantity.
		/// </summary>
		/// <param name="ingredientProductGroup">Ingredient group.</param>
		/// <param name="quantity">Small quantity for range.</param>
		/// <param name="quantityTopRange">Large quantity for range.</param>
		public IngredientUIData(ProductGroup ingredientProductGroup, float quantity, float quantityTopRange)
		{
			if (ingredientProductGroup == null)
				throw new InvalidDataSourceException("Cannot convert null to ingredient data.");

			LocID = "product_" + ingredientProductGroup.id;

			PresentationUtils.GetIcon(ingredientProductGroup, out Sprite icon, out _);
			Icon = icon;

			Quantity = quantity;
			QuantityTopRange = quantityTopRange;
			QuantityType = ingredientProductGroup.type == ProductType.Liquid ? ProductQuantityType.MlL : ProductQuantityType.GKg;
			PieceCount = 0;
			IconColor = Color.white;
		}

		/// <summary>
		/// Set ingredient UI data with associated pieces.
		/// </summary>
		/// <param name="ingredientProductGroup">Ingredient group.</param>
		/// <param name="quantity">Ingredient quantity.</param>
		/// <param name="pieceCount">Number of pieces.</param>
		public IngredientUIData(ProductGroup ingredientProductGroup, float quantity, int pieceCount)
		{
			if (ingredientProductGroup == null)
				throw new InvalidDataSourceException("Cannot convert null to ingredient data.");

			LocID = "product_" + ingredientProductGroup.id;

			PresentationUtils.GetIcon(ingredientProductGroup, out Sprite icon, out _);
			Icon = icon;

			Quantity = quantity;
			QuantityTopRange = 0f;
			QuantityType = ingredientProductGroup.type == ProductType.Liquid ? ProductQuantityType.MlL : ProductQuantityType.GKg;
			PieceCount = pieceCount;
			IconColor = Color.white;
		}

		/// <summary>
		/// Set ingredient UI data without quantity for a recipe
		/// </summary>
		/// <param name="recipe">Pizza recipe.</param>
		public IngredientUIData(Pizza.PizzaRecipeBase recipe)
		{
			if (recipe == null)
				throw new InvalidDataSourceException("Cannot convert null to ingredient data.");

			LocID = recipe.RecipeNameLocID;

			try
			{
				// Some recipe types throw NotImplementedException for their icon, so the panel
				// logs the error and shows no icon instead of failing.
				Icon = recipe.RecipeIcon;
			}
			catch (NotImplementedException e)
			{
				Debug.LogException(e);
				Icon = null;
			}

			Quantity = 0;
			QuantityTopRange = 0f;
			QuantityType = ProductQuantityType.None;
			PieceCount = 0;
			IconColor = Color.white;
		}

		/// <summary>
		/// Set ingredient UI data with order quantity for a recipe
		/// </summary>
		/// <param name="recipe">Pizza recipe.</param>
		/// <param name="quantity">order quantity</param>
		public IngredientUIData(Pizza.PizzaRecipeBase recipe, float quantity)
		{
			if (recipe == null)
				throw new InvalidDataSourceException("Cannot convert null to ingredient data.");

			LocID = recipe.RecipeNameLocID;

			try
			{
				Icon = recipe.RecipeIcon;
			}
			catch (NotImplementedException e)
			{
				Debug.LogException(e);
				Icon = null;
			}

			Quantity = quantity;
			QuantityTopRange = 0f;
			// Only solid recipes use grams or kilograms, and every other recipe type is shown in
			// millilitres.
			QuantityType = recipe.RecipeType == Pizza.PizzaRecipeType.DoughRecipe ? ProductQuantityType.GKg : ProductQuantityType.MlL;
			PieceCount = 0;
			IconColor = Color.white;
		}

		/// <summary>
		/// Set ingredient UI data for ingredient list with no icon or name.
		/// </summary>
		/// <param name="quantity">Ingredient quantity.</param>
		/// <param name="pieceCount">Number of pieces.</param>
		public IngredientUIData(float quantity, int pieceCount)
		{
			// This form has no name or icon and only carries a quantity and a piece count for list
			// rows.
			LocID = string.Empty;
			Icon = null;

			Quantity = quantity;
			QuantityTopRange = 0f;
			QuantityType = ProductQuantityType.None;
			PieceCount = pieceCount;
			IconColor = Color.white;
		}
	}
}
