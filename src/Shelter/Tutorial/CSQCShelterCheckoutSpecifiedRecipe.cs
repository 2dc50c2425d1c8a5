/*
 * Quest condition that passes once a dish made from one of the allowed recipes is slotted into any
 * checkout spawn point in the scene. Apply resets the flag and subscribes to SlottedDishChanged on
 * every checkout spawn point. Once the flag is set, Check unsubscribes and reports the quest
 * finished.
 */
using CS.Quests;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Shelter.Tutorial
{
	public class CSQCShelterCheckoutSpecifiedRecipe : CSQuestCondition
	{
		[SerializeField] private List<int> allowedRecipes = new List<int>();

		private List<ShelterCheckoutSpawnPoint> checkoutSpawnPoints = new List<ShelterCheckoutSpawnPoint>();
		private bool recipeCheckedOut = false;

		public override void Apply()
		{
			base.Apply();
			this.recipeCheckedOut = false;
			this.checkoutSpawnPoints = Object.FindObjectsOfType<ShelterCheckoutSpawnPoint>().ToList();
			AttachToEvents();
		}

		private void AttachToEvents()
		{
			foreach (var checkoutSpawnPoint in this.checkoutSpawnPoints)
			{
				checkoutSpawnPoint.SlottedDishChanged +=HandleOnSlottedDishChanged;
			}
		}

		private void DetachFromEvents()
		{
			foreach (var checkoutSpawnPoint in this.checkoutSpawnPoints)
			{
				checkoutSpawnPoint.SlottedDishChanged -= HandleOnSlottedDishChanged;
			}
		}

		private void HandleOnSlottedDishChanged(ShelterCheckoutSpawnPoint checkoutSpawnPoint, ShelterCheckoutDish shelterCheckoutDish)
		{
			// Empty slots and dishes without a scored recipe are ignored.
			if(shelterCheckoutDish?.Score?.Recipe == null)
				return;

			// The recipe id is read from the spawn point's currently slotted dish, not from the
			// event argument.
			if (this.allowedRecipes.Contains(checkoutSpawnPoint.CurrentlySlottedDish.Score.Recipe.ID))
				this.recipeCheckedOut = true;
		}

		public override bool Check()
		{
			if (recipeCheckedOut)
			{
				DetachFromEvents();
				InvokeOnAnyQuestFinished();
			}

			return this.recipeCheckedOut;
		}
	}
}
