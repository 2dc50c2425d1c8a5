/*
 * Per-recipe state for the handbook grid: unlock status, unlock order, radiation, and the
 * lowercased translated texts used by search and name sorting. The grid creates one entry per
 * recipe. It calls RefreshData when recipes are resynced and HandleOnLanguageChange when the
 * language changes. The grid writes HiddenByFilter, and the widgets write Owner.
 */
using System.Collections.Generic;
using LanleTix;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookRecipesGridElementData
	{
		public Recipe Recipe { get; }

		public bool IsUnlocked { get; private set; }

		public GUIHandbookRecipesGridElement Owner { get; set; }

		public bool HiddenByFilter { get; set; }

		public string TranslatedName { get; private set; }

		public List<string> TranslatedNeededProductsNames { get; private set; } = new List<string>();

		public int RecipeRadiation { get; }

		public int UnlockOrder { get; private set; }

		public string FactionTranslatedName { get; private set;}

		public GUIHandbookRecipesGridElementData(Recipe recipe)
		{
			Recipe = recipe;
			// Radiation is computed once here and is never refreshed.
			RecipeRadiation = RadiationCalculator.Calculate(recipe);
			
			HandleOnLanguageChange(Localization.language);

			RefreshData();
		}
		
		public void RefreshData()
		{
			IsUnlocked = LanleTix.TemporalSingleton<RecipesManager>.Me.knownRecipes.Contains(Recipe);
			UnlockOrder = Game.CurrentShelterGameService.FactionsService.RecipesInUnlockOrder.IndexOf(Recipe);
		}
		
		public void HandleOnLanguageChange(string newLanguage)
		{ 
			// All stored texts are lowercased so the grid's lowercased search keys can use plain
			// Contains.
			TranslatedName = Localization.Get(Recipe).ToLowerInvariant();
        
			TranslatedNeededProductsNames.Clear();
			IReadOnlyCollection<int> productIds = Recipe.GetRecipeNeededProducts(true);
			foreach (int productId in productIds)
			{
				string productTranslatedName = Localization.Get(LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productId));
				TranslatedNeededProductsNames.Add(productTranslatedName.ToLowerInvariant());
			}

			ShelterFaction faction = Game.CurrentShelterGameService.FactionsService.GetRecipeFactionSource(Recipe);
			// This is empty when no faction is found, so the search can call Contains without a
			// null check.
			FactionTranslatedName = faction?.GetLocalizedName()?.ToLowerInvariant() ?? string.Empty;
		}
		
		public bool TranslatedNameContainsString(string value)
		{
			return TranslatedName.Contains(value);
		}

		public bool AnyTranslatedNeededProductContainsString(string value)
		{
			foreach (string neededProductName in TranslatedNeededProductsNames)
			{
				if (neededProductName.Contains(value))
				{
					return true;
				}
			}

			return false;
		}
	}
}
