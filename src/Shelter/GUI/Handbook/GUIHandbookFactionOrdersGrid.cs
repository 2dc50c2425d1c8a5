/*
 * Lists the orders in the Active state for every faction that is active and not completed, then
 * pads the grid with empty placeholders up to a minimum count. SpawnOrders first hides all current
 * elements and moves them into the pool. It then reuses pooled elements, or instantiates new ones
 * from the template, for each order, so elements are recycled across refreshes instead of
 * destroyed. A placeholder is an element set up with a null order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookFactionOrdersGrid : MonoBehaviour
	{
		[SerializeField] private GUIHandbookFactionOrdersGridElement questElementTemplate;
		[SerializeField] private GameObject activeElementsParent;
		[SerializeField] private GameObject pooledElementsParent;

		[SerializeField] private int minimumNumberOfElementsToSpawn = 3;

		private readonly List<GUIHandbookFactionOrdersGridElement> pooledElements = new();
		private readonly List<GUIHandbookFactionOrdersGridElement> activeElements = new();

		public ShelterFactionsService FactionsService => Game.CurrentShelterGameService.FactionsService;

		public void SpawnOrders()
		{
			PoolActiveElements();

			foreach (ShelterFaction faction in FactionsService.Factions)
			{
				if (!faction.IsActive || faction.IsCompleted)
				{
					continue;
				}
				
				FillOrdersWithState(faction, FactionOrderState.Active);
			}

			
			// Counts from the number of filled elements. With a minimum of 3 and one active order,
			// two null placeholders are added; with five orders, none are.
			for (int i = activeElements.Count; i < minimumNumberOfElementsToSpawn; i++)
			{
				GUIHandbookFactionOrdersGridElement element = GetNextOrderElement();
				element.Setup(null);
				activeElements.Add(element);
			}
		}

		private void FillOrdersWithState(ShelterFaction faction, FactionOrderState orderState)
		{
			foreach (FactionOrder factionOrder in faction.Orders)
			{
				if (factionOrder.State != orderState)
				{
					continue;
				}

				GUIHandbookFactionOrdersGridElement element = GetNextOrderElement();
				element.Setup(factionOrder);
				activeElements.Add(element);
			}
		}

		private void PoolActiveElements()
		{
			activeElements.ForEach(x =>
			{
				x.gameObject.SetActive(false);
				x.gameObject.transform.SetParent(pooledElementsParent.transform);
			});
			pooledElements.AddRange(activeElements);
			activeElements.Clear();
		}

		private GUIHandbookFactionOrdersGridElement GetNextOrderElement()
		{
			if (pooledElements.Count < 1)
			{
				return Instantiate(questElementTemplate, activeElementsParent.transform);
			}

			// Takes from the end of the pool, so removing it does not shift the rest of the list.
			GUIHandbookFactionOrdersGridElement element = pooledElements[^1];
			pooledElements.RemoveAt(pooledElements.Count - 1);
			element.gameObject.SetActive(true);
			element.gameObject.transform.SetParent(activeElementsParent.transform);
			return element;
		}
	}
}
