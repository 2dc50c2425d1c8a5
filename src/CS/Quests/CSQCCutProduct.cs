/*
 * Counts cut pieces of one product and passes once the count reaches targetCount. Apply starts
 * from the pieces already in the scene, and each KnifeBetter.OnCut for the product adds one. Check
 * unsubscribes when it passes.
 */
using System;
using UnityEngine;
using System.Linq;

namespace CS.Quests
{
	public class CSQCCutProduct : CSQuestCondition
	{
		[SerializeField]
		private int productID;

		[SerializeField]
		private int targetCount;

		private int currentCount;

		public override void Apply()
		{
			base.Apply();
			KnifeBetter.OnCut += OnCut;

			// Pieces already present count towards the target if their mass is below the product
			// group's stats.quantity.
			currentCount = FindObjectsOfType<ProductPart>().
				Where(x => x.ID == productID).
				Where(x => x.GetMass() < ProductsManager.Me.GetProductGroup(productID).stats.quantity).Count();

			createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { "quest_cut" }, new string[] { "product_" + productID, targetCount.ToString() }));
		}

		public override bool Check()
		{
			if (currentCount >= targetCount)
			{
				// Unsubscribing here stops the counting after success. OnDestroy removes the
				// handler again, which does nothing for a handler already removed.
				KnifeBetter.OnCut -= OnCut;
				FinishQuests();
				return true;
			}
			return false;
		}

		private void OnCut(ProductPart part)
		{
			if (part != null && part.ID == productID)
			{
				currentCount++;
			}
		}

		void OnDestroy()
		{
			KnifeBetter.OnCut -= OnCut;
		}
	}
}
