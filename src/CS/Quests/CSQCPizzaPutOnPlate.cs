/*
 * Quest condition that finishes when any plate holds a pizza base. Apply may post the quest text,
 * listens to the static plate-put event and scans once right away. Each event repeats the scan
 * over the kitchen containers, and OnDisable removes the static handler.
 */
using Pizza;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
	public class CSQCPizzaPutOnPlate : CSQuestCondition
	{
		[SerializeField] private bool createQuest = false;
		[SerializeField] private string textLocalizationKey = default;
		[SerializeField] private string[] textParametersLocalizationKeys = default;

		private PizzaCheckoutWindow PizzaCheckoutWindow { get; set; } = null;

		public override void Apply()
		{
			base.Apply();

			if (createQuest == true)
			{
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { textLocalizationKey }, textParametersLocalizationKeys));
			}

			PickUpOrPutDownPizzaStrategy.PizzaOnPlatePut += HandleOnPizzaPut;
			// The event only reports later placements, so a pizza that is already plated is caught
			// by this immediate scan.
			TryFinishQuests();
		}

		protected virtual void OnDisable()
		{
			PickUpOrPutDownPizzaStrategy.PizzaOnPlatePut -= HandleOnPizzaPut;
		}

		private void HandleOnPizzaPut(PizzaBase pizzaBase, PizzaPlate pizzaPlate)
		{
			TryFinishQuests();
		}

		private void TryFinishQuests()
		{
			// If the services or the object container are missing, the list is empty and nothing
			// finishes.
			List<Container> containersCollection = Game.KitchenServices?.ObjectContainer?.GetObjects<Container>(true) ?? new List<Container>();
			for (int i = 0; i < containersCollection.Count; i++)
			{
				Container container = containersCollection[i];

				// Only containers in the plate category are inspected.
				if (container.category != UtensilCategory.Plate)
				{
					continue;
				}

				if (container.MovablesRecursive.Find(x => x is PizzaBase) != null)
				{
					// Unsubscribing here stops later plate events from scanning again.
					PickUpOrPutDownPizzaStrategy.PizzaOnPlatePut -= HandleOnPizzaPut;

					FinishQuests();
				}
			}
		}
	}
}
