/*
 * Container test that counts the accepted product parts and compares the count with requiredCount
 * using the flags set in condition. It posts a quest on Apply and finishes its quests whenever a
 * container passes.
 */
using CS.GUI;
using CS.Quests;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCProductPartsCountInContainer : CSTFCProductPartsInContainerBase
	{
		[EnumFlagAttribute]
		public EqualityCondition condition = EqualityCondition.GreaterThan;

		public int requiredCount;

		public string[] textIds;
		public string[] targetIds;

		public override void Apply()
		{
			base.Apply();

			createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, textIds, targetIds));
		}

		public override bool Check(Container container)
		{
			if (container == null)
			{
				return false;
			}
			var products = CookSchoolUtils.GetProductPartsOfIdsFromContainer(container, acceptedProducts);
			var count = products.Count;

			var result = false;

			// The flags combine by OR: Equal plus GreaterThan with requiredCount 3 passes a count
			// of 3 or more and fails at 2.
			if ((condition & EqualityCondition.Equal) > 0)
			{
				result |= count == requiredCount;
			}
			if ((condition & EqualityCondition.GreaterThan) > 0)
			{
				result |= count > requiredCount;
			}
			if ((condition & EqualityCondition.LessThan) > 0)
			{
				result |= count < requiredCount;
			}

			if(result)
			{
				FinishQuests();
			}
			return result;
		}
	}
}
