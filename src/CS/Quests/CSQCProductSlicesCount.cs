/*
 * Counts slices of one product cut with the knife and passes once the count reaches targetCount.
 * Apply starts from the parts already cut at least once, and each cut event for the product adds
 * to the count. Check unsubscribes when it passes.
 */
using System;
using UnityEngine;
using System.Linq;

namespace CS.Quests
{
	public class CSQCProductSlicesCount : CSQuestCondition
	{
		[SerializeField]
		private bool createQuest = true;

		[SerializeField]
		private int productID;

		[SerializeField]
		private int targetCount;

		private int currentCount;

		public override void Apply()
		{
			base.Apply();
			KnifeBetter.OnCut += OnCut;

			currentCount = FindObjectsOfType<ProductPart>().
				Where(x => x.ID == productID && x.Sliceable.CutCount > 0).Count();

			if (createQuest)
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { "quest_cut" }, new string[] { "product_" + productID, targetCount.ToString() }));
		}

		public override bool Check()
		{
			if (currentCount >= targetCount)
			{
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
				// A part whose CutCount is still zero adds two; any other part adds one. For
				// example, with targetCount 4, one cut of a fresh part gives 2 and two more cuts
				// give 4.
				if (part.Sliceable.CutCount == 0)
					currentCount += 2;
				else
					currentCount++;
			}
		}

		void OnDestroy()
		{
			KnifeBetter.OnCut -= OnCut;
		}
	}
}
