/*
 * Sauce flavour of the recipe asset, creatable from the editor menu, reporting SauceRecipe type
 * and its prefix.
 */
using UnityEngine;


namespace Pizza
{
	[CreateAssetMenu(fileName = "PizzaSauceRecipe", menuName = "CS/Pizza/PizzaSauceRecipe", order = 49)]
	public class PizzaSauceRecipe : PizzaRecipeBase
	{
		public override PizzaRecipeType RecipeType
			=> PizzaRecipeType.SauceRecipe;

		public override string ClassPrefix
			=> "saucePizzaRecipe_";
	}
}
