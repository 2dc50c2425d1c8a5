/*
 * Quest condition that holds once recipeId is among the known recipes.
 */
using UnityEngine;

namespace CS.Quests
{
	public class CSQCRecipeUnlocked : CSQuestCondition
	{
		[SerializeField]
		private int recipeId;

		public override bool Check()
		{
			// Without a recipes manager or its recipe list, the condition is not met.
			if (RecipesManager.Me == null || RecipesManager.Me.knownRecipes == null)
				return false;

			return RecipesManager.Me.knownRecipes.Exists(x => x.ID == recipeId);
		}
	}
}
