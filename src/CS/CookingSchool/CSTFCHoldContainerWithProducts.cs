/*
 * Quest condition met when the player holds a container whose id is listed in requiredContainer
 * and which holds enough product parts. Parts are counted recursively and can be filtered by id;
 * when the condition is met, its quests are finished.
 */
using CS.Quests;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace CS.CookingSchool
{
	public class CSTFCHoldContainerWithProducts : CSQuestCondition
	{
		public int[] requiredContainer = new int[0];
		public int[] productsThatWillPass = new int[0];
		public int requiredProductCount = 1;

		public string[] textIds;
		public string[] targetIds;

		public override void Apply()
		{
			base.Apply();

			createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, textIds , targetIds));
		}

		public override bool Check()
		{
			var container = Player.Me.ActiveMovable as Container;
			if (container == null)
			{
				return false;
			}

			// An empty requiredContainer array rejects every container.
			if (!requiredContainer.Contains(container.id))
			{
				return false;
			}

			var productsInContainer = container.MovablesRecursive.Select(x => x as ProductPart).Where(x => x != null).ToList();
			// An empty filter counts every product part. For example, with filter {5} and
			// requiredProductCount 2, two parts of id 5 pass, while parts of other ids are not
			// counted.
			if(productsThatWillPass.Length > 0)
			{
				productsInContainer = productsInContainer.Where(x => productsThatWillPass.Contains(x.ID)).ToList();
			}

			if (productsInContainer.Count >= requiredProductCount)
			{
				FinishQuests();
				return true;
			}

			return false;
		}
	}
}
