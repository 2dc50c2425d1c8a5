/*
 * Dough-type recipe asset: its recipe type and key prefix are fixed to dough values, and
 * HomemadeIcon loads a dish-render sprite named by that prefix plus the given type string.
 */
using UnityEngine;

namespace Pizza
{
	[CreateAssetMenu(fileName = "PizzaDoughRecipe", menuName = "CS/Pizza/PizzaDoughRecipe", order = 48)]
	public class PizzaDoughRecipe : PizzaRecipeBase
	{
		public override PizzaRecipeType RecipeType
		{
			get { return PizzaRecipeType.DoughRecipe; }
		}

		public override string ClassPrefix
		{
			get { return "doughPizzaRecipe_"; }
		}

		public static Sprite HomemadeIcon(string homemadeType)
		{
			return Game.AssetBundles.LoadAsset<Sprite>(AssetBundleType.DISHRENDERS, "doughPizzaRecipe_" + homemadeType);
		}
	}
}
