/*
 * A serializable tutorial request naming, by id, the recipe whose pin control should be
 * highlighted.
 */
using System;
using CS.GUI;
using UnityEngine;

namespace Shelter.GUI
{
	[Serializable]
	public class UIShelterTutorialPinRecipeHighlightData : UITutorialHighlightData
	{
		[SerializeField]
		private int recipeId;

		public int RecipeId => recipeId;
	}
}
