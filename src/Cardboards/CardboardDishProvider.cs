/*
 * Builds a CardboardDishRequestData for a meal. It asks the dish collection for a random recipe at
 * the generation data's fame level, then derives positive and negative requirement lists for that
 * recipe. Each list is filled in priority order: first the generic product-type requirements
 * unlocked by fame, then at most one seasoning requirement, then product requirements until the
 * requested count is reached or no candidates remain. Positive requirements are ones the recipe
 * meets. Negative requirements are generic ones it fails, or products and seasonings it does not
 * contain. A list can be shorter than requested when there are too few candidates.
 */
using System;
using LanleTix;

namespace Cardboards
{
	using System.Collections.Generic;
	using UnityEngine;

	public class CardboardDishProvider
	{
		private CardboardDishCollection DishesCollection { get; set; }
		
		private CardboardsConfiguration CardboardsConfiguration { get; set; }

		public CardboardDishProvider(CardboardDishCollection dishesCollection, CardboardsConfiguration cardboardsConfiguration)
		{
			DishesCollection = dishesCollection;
			CardboardsConfiguration = cardboardsConfiguration;
		}

		public CardboardDishRequestData GetBreakfastDishRequest(DishGenerationData dishGenerationData)
		{
			var recipe = DishesCollection.GetRandomBreakfastRecipeAtFameLevel(dishGenerationData.FameLevel);

			return GenerateRandomDishRequest(dishGenerationData, recipe);
		}

		public CardboardDishRequestData GetDinnerDishRequest(DishGenerationData dishGenerationData)
		{
			var recipe = DishesCollection.GetRandomDinnerRecipeAtFameLevel(dishGenerationData.FameLevel);

			return GenerateRandomDishRequest(dishGenerationData, recipe);
		}

		public CardboardDishRequestData GetSupperDishRequest(DishGenerationData dishGenerationData)
		{
			var recipe = DishesCollection.GetRandomSupperRecipeAtFameLevel(dishGenerationData.FameLevel);
			
			return GenerateRandomDishRequest(dishGenerationData, recipe);
		}

		/// <summary>
		/// Both lists are built against the same recipe and generation data. The request data
		/// copies them, so they are not shared with the result.
		/// </summary>
		private CardboardDishRequestData GenerateRandomDishRequest(DishGenerationData dishGenerationData, Recipe recipe)
		{
			var positiveRequirements = CreatePositiveRequirementsCollection(dishGenerationData, recipe);
			var negativeRequirements = CreateNegativeRequirementsCollection(dishGenerationData, recipe);
            
			return new CardboardDishRequestData(recipe, positiveRequirements, negativeRequirements);
		}

		// Positive Requirements -------------------------------------------------------------------

		private List<BaseDishRequirement> CreatePositiveRequirementsCollection(DishGenerationData dishGenerationData, Recipe recipe) 
		{
			var positiveRequirements = new List<BaseDishRequirement>();
			var genericDishRequirements = CreateAvailableGenericDishPositiveRequirements(dishGenerationData, recipe);

			// Takes the first AmountOfPositiveRequirements generic requirements, which follow the
			// order CreateGenericDishRequirements adds them in. With an amount of 2 and [Sea,
			// Saucy, Spicy] available, only Sea and Saucy are kept.
			if (genericDishRequirements.Count > dishGenerationData.AmountOfPositiveRequirements)
			{
				positiveRequirements.AddRange(genericDishRequirements.GetRange(0, dishGenerationData.AmountOfPositiveRequirements));
			}
			else
			{
				positiveRequirements.AddRange(genericDishRequirements);
			}

			var concreteProductsIDsDescendingOrder = RecipeHelpers.GetConcreteProductsIDsDescendingOrder(recipe);
			var concreteSeasoningsIDsDescendingOrder = RecipeHelpers.GetSeasoningProductsIDsDescendingOrder(recipe);

			// At most one seasoning requirement is added, even when several slots are still open.
			// The seasoning ID is chosen by RandomElement.
			if (positiveRequirements.Count < dishGenerationData.AmountOfPositiveRequirements && concreteSeasoningsIDsDescendingOrder.Count > 0)
			{
				var seasoningId = concreteSeasoningsIDsDescendingOrder.RandomElement();
				positiveRequirements.Add(new SpecifiedSeasoningDishRequirement(seasoningId));
			}

			// Fills the remaining slots from the end of the product ID list. Each taken ID is
			// removed, so no product is requested twice. Example: amount 3, one generic
			// requirement and one seasoning leave one slot, which gets the last product ID.
			while (positiveRequirements.Count < dishGenerationData.AmountOfPositiveRequirements 
				   && concreteProductsIDsDescendingOrder.Count > 0)
			{
				var productIndex = concreteProductsIDsDescendingOrder.Count - 1;
				positiveRequirements.Add(new SpecifiedProductDishRequirement(concreteProductsIDsDescendingOrder[productIndex]));
				concreteProductsIDsDescendingOrder.RemoveAt(productIndex);
			}

			return positiveRequirements;
		}

		/// <summary>
		/// Mirrors the positive builder, but its candidates are generic requirements the recipe
		/// fails, plus products and seasonings absent from the recipe.
		/// </summary>
		private List<BaseDishRequirement> CreateNegativeRequirementsCollection(DishGenerationData dishGenerationData, Recipe recipe)
		{
			var negativeRequirements = new List<BaseDishRequirement>();
			var genericDishRequirements = CreateAvailableGenericDishNegativeRequirements(dishGenerationData, recipe);

			if (genericDishRequirements.Count > dishGenerationData.AmountOfNegativeRequirements)
			{
				negativeRequirements.AddRange(genericDishRequirements.GetRange(0, dishGenerationData.AmountOfNegativeRequirements));
			} 
			else
			{
				negativeRequirements.AddRange(genericDishRequirements);
			}

			var concreteProductsNotIncludedInRecipe = RecipeHelpers.GetConcreteProductsIDsNotIncludedInRecipe(recipe);
            var concreteSeasoningsNotIncludedInRecipe = RecipeHelpers.GetSeasoningProductsIDsNotIncludedInRecipe(recipe);

			if (negativeRequirements.Count < dishGenerationData.AmountOfNegativeRequirements && concreteSeasoningsNotIncludedInRecipe.Count > 0)
			{
				var seasoningId = concreteSeasoningsNotIncludedInRecipe.RandomElement();
				negativeRequirements.Add(new SpecifiedSeasoningDishRequirement(seasoningId));
			}	
			
			while (negativeRequirements.Count < dishGenerationData.AmountOfNegativeRequirements 
			       && concreteProductsNotIncludedInRecipe.Count > 0)
			{
				var productIndex = concreteProductsNotIncludedInRecipe.Count - 1;
				negativeRequirements.Add(new SpecifiedProductDishRequirement(concreteProductsNotIncludedInRecipe[productIndex]));
				concreteProductsNotIncludedInRecipe.RemoveAt(productIndex);
			}

			return negativeRequirements;
		}

		// Filter methods

		private List<BaseDishRequirement> CreateGenericDishRequirements(DishGenerationData dishGenerationData)
		{
			var genericDishRequirementsList = new List<BaseDishRequirement>();

			if (dishGenerationData.FameLevel >= CardboardsConfiguration.SeafoodRequirementMinimumFameLevel)
			{
				genericDishRequirementsList.Add(new ProductTypeDishRequirement(DishProductType.Sea, DishProductTypeCondition.Any));
			}

			if (dishGenerationData.FameLevel >= CardboardsConfiguration.VeganRequirementMinimumFameLevel)
			{
				// Vegan uses the All condition where the other types use Any.
				genericDishRequirementsList.Add(new ProductTypeDishRequirement(DishProductType.Vegan, DishProductTypeCondition.All));
			}

			if (dishGenerationData.FameLevel >= CardboardsConfiguration.SaucyRequirementMinimumFameLevel)
			{
				genericDishRequirementsList.Add(new ProductTypeDishRequirement(DishProductType.Saucy, DishProductTypeCondition.Any));
			}

			if (dishGenerationData.FameLevel >= CardboardsConfiguration.SpicyRequirementMinimumFameLevel)
			{
				genericDishRequirementsList.Add(new ProductTypeDishRequirement(DishProductType.Spicy, DishProductTypeCondition.Any));
			}

			return genericDishRequirementsList;
		}

		/// <summary>
		/// This filter and the negative one are complements over the same generic list, so a
		/// generic requirement the recipe meets is never offered as a negative one.
		/// </summary>
		private List<BaseDishRequirement> CreateAvailableGenericDishPositiveRequirements(DishGenerationData dishGenerationData, Recipe recipe) 
		{
			var genericDishRequirementsList = CreateGenericDishRequirements(dishGenerationData);

			var availableGenericPositiveRequirements = new List<BaseDishRequirement>();

			for (int i = 0; i < genericDishRequirementsList.Count; i++)
			{
				if (genericDishRequirementsList[i].DishMeetRequirements(recipe))
				{
					availableGenericPositiveRequirements.Add(genericDishRequirementsList[i]);
				}
			}

			return availableGenericPositiveRequirements;
		} 

		private List<BaseDishRequirement> CreateAvailableGenericDishNegativeRequirements(DishGenerationData dishGenerationData, Recipe recipe) 
		{
			var genericDishRequirementsList = CreateGenericDishRequirements(dishGenerationData);

			var availableGenericNegativeRequirements = new List<BaseDishRequirement>();

			for (int i = 0; i < genericDishRequirementsList.Count; i++)
			{
				if (!genericDishRequirementsList[i].DishMeetRequirements(recipe))
				{
					availableGenericNegativeRequirements.Add(genericDishRequirementsList[i]);
				}
			}

			return availableGenericNegativeRequirements;
		}
	}
}
