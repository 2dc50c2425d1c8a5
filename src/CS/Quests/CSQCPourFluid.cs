/*
 * Quest condition for pouring a fluid into containers whose id is mainContainerId. Apply collects
 * those containers, reports the quest if createQuest is set, and subscribes to both buy events so
 * that newly bought containers with that id are tracked too. Check scans the mixture stats of each
 * tracked container and passes on the first one that holds enough of the fluid.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CS.GUI;
using LanleTix;

namespace CS.Quests
{
	public class CSQCPourFluid : CSQuestCondition
	{
		[SerializeField]
		private bool createQuest = true;

		[SerializeField]
		private int mainContainerId;

		[SerializeField]
		private int fluidId;

		[SerializeField]
		private float fluidQuantity;

		private List<Container> containers = new List<Container>();

		public override void Apply()
		{
			base.Apply();

			containers = FindObjectsOfType<Container>().Where(x => x.id == mainContainerId).ToList();
			if (createQuest)
				createdQuests.Add(QuestsPanel.Me.ReportQuestPourFluid(TargetStep, "container_" + mainContainerId, "product_" + fluidId, fluidQuantity));

			GUIBoxOfStuff.OnBuy += UpdateContainers;
			Stack.OnBuy += UpdateContainers;
		}

		public override bool Check()
		{
			foreach (var c in containers)
			{
				// Only the first mixture entry with a positive quantity is inspected in each
				// container.
				var prod = c.virtualProductPartStats.FirstOrDefault(x => x.productID == Constants.Me.fluidInfos.MixtureID && x.quantity > 0);
				if (prod != null)
				{
					if (fluidId == Constants.Me.fluidInfos.MixtureID)
					{
						// When the mixture itself is the target, its quantity must be strictly
						// greater than fluidQuantity.
						if (prod.quantity > fluidQuantity)
						{
							FinishQuests();
							return true;
						}
					}
					else
					{
						foreach (var takenFlavour in prod.takenFlavours)
						{
							// Flavour amounts are compared with fluidQuantity times 100, so a
							// fluidQuantity of 0.5 needs a taken flavour of at least 50.
							if (takenFlavour.Key == fluidId && takenFlavour.Value >= fluidQuantity * 100.0f)
							{
								FinishQuests();
								// This branch also drops the buy subscriptions, and OnDestroy
								// drops them again.
								Unregister();
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		private void UpdateContainers(Clickable c)
		{
			var container = c as Container;
			if (container != null && container.id == mainContainerId)
				containers.Add(container);
		}

		void Unregister()
		{
			GUIBoxOfStuff.OnBuy -= UpdateContainers;
			Stack.OnBuy -= UpdateContainers;
		}

		void OnDestroy()
		{
			Unregister();
		}
	}
}
