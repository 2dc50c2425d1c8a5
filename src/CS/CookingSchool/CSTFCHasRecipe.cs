/*
 * Quest condition that posts an unlock-recipe quest for recipeId. It finishes the quest once that
 * recipe is known, or once it is upgraded when checkUpgrade is set.
 */
using CS.Quests;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCHasRecipe : CSQuestCondition
	{
		public int recipeId;
		public bool checkUpgrade;

		public override void Apply()
		{
			base.Apply();
			// The target id is "recipe_" followed by the id, so recipeId 12 gives recipe_12.
			createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { "quest_unlock_recipe" }, new string[] { "recipe_" + recipeId }));
		}

		public override bool Check()
		{
			if (checkUpgrade)
			{
				if (RecipesManager.Me.upgradedRecipes.Any(x => x.ID == recipeId))
				{
					FinishQuests();
					return true;
				}
			}
			else
			{
				if (RecipesManager.Me.knownRecipes.Any(x => x.ID == recipeId))
				{
					FinishQuests();
					return true;
				}
			}
			return false;
		}
	}
}
