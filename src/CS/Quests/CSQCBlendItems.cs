/*
 * Quest condition that passes once enough of each listed product has been blended inside the
 * tracked containers. Apply finds the scene containers whose id is mainContainerId, reports the
 * quest, and subscribes to the static buy and blend events. A bought container joins the tracked
 * list, and a blend of a part lying in a tracked container raises that product's count. Check
 * compares the counts with the required quantities, and OnDestroy drops both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;

namespace CS.Quests
{
	public class CSQCBlendItems : CSQuestCondition
	{
		[SerializeField]
		private int mainContainerId;
		[SerializeField]
		private List<int> blendedProductIds;
		[SerializeField]
		private List<int> blendedProductQuantities;

		private Dictionary<int, int> actuallyBlendedCount = new Dictionary<int, int>();

		private List<Container> containers = new List<Container>();

		public override void Apply()
		{
			base.Apply();
			containers = FindObjectsOfType<Container>().Where(x => x.id == mainContainerId).ToList();
			createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new string[] { "quest_blend" }, Array.Empty<string>()));

			GUIBoxOfStuff.OnBuy += UpdateContainers;
			ProductPart.OnBlend += OnBlend;

			foreach (int id in blendedProductIds)
			{
				// Every listed id starts at zero. Dictionary.Add throws on a repeated key, so
				// blendedProductIds must not repeat and Apply must run only once.
				actuallyBlendedCount.Add(id, 0);
			}
		}

		public override bool Check()
		{
			bool result = true;

			for (int i = 0; i < blendedProductIds.Count; i++)
			{
				// blendedProductQuantities is matched to blendedProductIds by index, so it needs
				// at least as many entries. For example, ids [5, 7] with quantities [2, 1] and
				// counts {5: 2, 7: 0} stop at i = 1 and return false.
				if (actuallyBlendedCount[blendedProductIds[i]] < blendedProductQuantities[i])
				{
					result = false;
					break;
				}
			}
			if (result)
				FinishQuests();
			return result;
		}

		private void OnBlend(ProductPart part)
		{
			Container container;
			// Only parts found in the movables of a tracked container are counted.
			if (containers.Any(c => c.movables.Contains(part) && (container = c)))
			{
				if (!actuallyBlendedCount.ContainsKey(part.ID))
					actuallyBlendedCount.Add(part.ID, 0);
				else
					actuallyBlendedCount[part.ID]++;
			}
		}

		private void UpdateContainers(Clickable c)
		{
			var container = c as Container;
			// Every bought container is tracked, whatever its id.
			if (container != null)
				containers.Add(container);
		}

		void OnDestroy()
		{
			GUIBoxOfStuff.OnBuy -= UpdateContainers;
			ProductPart.OnBlend -= OnBlend;

		}
	}
}
