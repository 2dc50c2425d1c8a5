/*
 * Tutorial finish condition that is met when the selected menu satisfies all requirements. It
 * stays false if no GUIRecipeMenuSelectedRecipes was found when the component was enabled.
 */
using CS.CookingSchool;
using CS.GUI.RecipeMenu;
using UnityEngine;

namespace RecipeMenu
{
	public class AwaitFulfillingMenuRequirements : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		private GUIRecipeMenuSelectedRecipes guiRecipeMenuSelectedRecipes;

		private void OnEnable()
		{
			guiRecipeMenuSelectedRecipes = FindObjectOfType<GUIRecipeMenuSelectedRecipes>();
		}

		public bool Check()
		{
			if (guiRecipeMenuSelectedRecipes == null)
			{
				return false;
			}
			else
			{
				return guiRecipeMenuSelectedRecipes.SelectedMenuMeetsAllRequirements;
			}
		}
	}
}
