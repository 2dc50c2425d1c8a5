/*
 * Records how a dish's elements were paired with a sushi set's recipes. It keeps each recipe's
 * list of paired elements, along with the recipes and elements left without a partner.
 * IsEverythingPaired is true only when both leftover lists are empty.
 */
using System.Collections.Generic;

namespace Sushi.DishEvaluation
{
	public class DishSetPairingData
	{
		public DishData DishData { get; }
		public SushiSet SushiSet { get; }
		public IReadOnlyDictionary<SushiRecipe, List<DishElement>> RecipeToDishElementPairs { get; }
		public IReadOnlyList<SushiRecipe> RecipesNotPaired { get; }
		public IReadOnlyList<DishElement> DishElementsNotPaired { get; }
		public bool IsEverythingPaired => RecipesNotPaired.Count == 0 && DishElementsNotPaired.Count == 0;

		public DishSetPairingData(DishData dishData, SushiSet sushiSet, Dictionary<SushiRecipe, List<DishElement>> recipeToDishElementPairs, List<SushiRecipe> recipesNotPaired, List<DishElement> dishElementsNotPaired)
		{
			DishData = dishData;
			SushiSet = sushiSet;
			RecipeToDishElementPairs = recipeToDishElementPairs;
			RecipesNotPaired = recipesNotPaired;
			DishElementsNotPaired = dishElementsNotPaired;
		}
	}
}
