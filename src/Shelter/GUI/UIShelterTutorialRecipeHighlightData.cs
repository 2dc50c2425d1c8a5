/*
 * A serializable tutorial request naming, by id, the handbook recipe to highlight.
 */
using System;
using CS.GUI;
using UnityEngine;

namespace Shelter.GUI
{
	[Serializable]
	public class UIShelterTutorialRecipeHighlightData : UITutorialHighlightData
	{
		[SerializeField]
		private int recipeId;

		public int RecipeId => recipeId;
	}
}
