/*
 * Sauce stats built from ingredient amounts that also blend a fluid colour from each ingredient's
 * product group, weighted by amount. LocalizationKey maps recipe -1 to a homemade key and any
 * other ID to its number, and Quantity is the sum of ingredient amounts, or 0 with none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Steamworks;
using LanleTix;

namespace Pizza {
	[Serializable]
	public class PizzaSauceStats : PizzaComponentStatsBase {
		public FluidColorData FluidColorData;

		public PizzaSauceStats() {
		}
		
		public PizzaSauceStats(Dictionary<int, float> inputIngredients, int recipeID = -2147483648, bool dangerous = false) : base(inputIngredients, recipeID, dangerous) {
			this.FluidColorData = new FluidColorData();
			if(inputIngredients != null)
				foreach(KeyValuePair<int, float> ingredient in inputIngredients) {
					// Ingredients without a product group add no colour.
					ProductGroup productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(ingredient.Key);
					if (productGroup != null) {
						FluidColorData.AddColor(productGroup.stats.color, productGroup.stats.addColorWeight, ingredient.Value);
					}
				}
		}

		public override string LocalizationKey
		{
			get {
				return "saucePizzaRecipe_" + ((this.RecipeID == -1) ? "Homemade" : this.RecipeID.ToString());
			}
		}

		public float Quantity {
			get
			{
				if (this.Ingredients.Count <= 0)
				{
					return 0f;
				}
				return this.Ingredients.Values.Sum();
			}
		}
	}
}
