/*
 * Snapshots a running recipe for the save system and rebuilds it on load. Set copies the recipe's
 * IDs, raw estimated time, elapsed time, modifiers and flags. AfterLoad asks RecipesManager to
 * start a recipe with the saved ID, writes the saved state back onto it, and logs an error if no
 * recipe is returned. BinaryData returns false with no data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanleTix;


namespace Recipes {
	/// <summary>
	/// This class is used to save state of RecipeManager
	/// </summary>
	[System.Serializable]
	public class RecipeSave : ISavePack {
		public int globalId;
		
		public int id;
		public float estimatedTime;
		public float currentTime;
		public RecipeModifiers modifiers;
		public bool JurorRecipe;
		public bool ShouldDiscardNotification;
		

		public RecipeSave Set(Recipe recipe){
			id = recipe.ID;
			globalId = recipe.globalId;
			currentTime = recipe.currentTime;
			estimatedTime = recipe.EstimatedTimeRAW;
			modifiers = recipe.recipeModifiers;
			JurorRecipe = recipe.IsJurorRecipe;
			ShouldDiscardNotification = recipe.ShouldDiscardNotification;
			return this;
		}
	

		public void AfterLoad() {
			// The notification argument is the inverse of the saved discard flag. The assignments
			// below overwrite whatever state the new recipe starts with, and EstimatedTime
			// receives the raw value that Set read from EstimatedTimeRAW.
			var loadedRecipe = TemporalSingleton<RecipesManager>.Me.StartRecipe(id, estimatedTime, !ShouldDiscardNotification);
			if(loadedRecipe != null){
				loadedRecipe.globalId = globalId;
				loadedRecipe.ShouldDiscardNotification = ShouldDiscardNotification;
				loadedRecipe.currentTime = currentTime;
				loadedRecipe.EstimatedTime = estimatedTime;
				loadedRecipe.recipeModifiers = modifiers;
				loadedRecipe.IsJurorRecipe = JurorRecipe;
			}
			else Debug.LogError("LOAD: Missing Recipe " + id);
		}

		public void BeforeSave(){}

		public bool BinaryData(out int id, out byte[] data){
			data = null;
			id = int.MinValue;
			return false;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data ){}
	}
}
