/*
 * Quest condition for buying items. Apply reports one buy quest for each entry in itemsToBuy and
 * adds that entry's acceptable ids to the matching tutorial list of the box of stuff. Check defers
 * to the base check and, once it passes, takes those ids out again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;

namespace CS.Quests
{
	public class CSQCBuyItems : CSQuestCondition
	{
		[SerializeField]
		private bool discardExistingObjects;
		[SerializeField]
		private List<ShopItemDescription> itemsToBuy;

		public override void Apply()
		{
			base.Apply();
			foreach (var item in itemsToBuy)
				createdQuests.Add(QuestsPanel.Me.ReportQuestBuyItems(TargetStep, item.Type, item.AcceptableIds, item.Quantity, discardExistingObjects));

			// This is called with true here and with false from Check, so the ids are listed only
			// while the condition is open.
			SetAvailableItems(true);
		}

		public override bool Check()
		{
			var result = base.Check();
			if (result)
				SetAvailableItems(false);

			return result;
		}

		private void SetAvailableItems(bool active)
		{
			foreach (var item in itemsToBuy)
			{
				// Entries whose type is not Product, Container or Tool change no list. On removal,
				// RemoveAll drops every copy of a matching id, including copies added by other
				// entries or conditions.
				switch (item.Type)
				{
					case QIBuyTarget.Product:
						if (active)
							GUIKitchen.Me.boxOfStuff.productsToShowInTutorial.AddRange(item.AcceptableIds);
						else
							GUIKitchen.Me.boxOfStuff.productsToShowInTutorial.RemoveAll(x => item.AcceptableIds.Contains(x));
						break;
					case QIBuyTarget.Container:
						if (active)
							GUIKitchen.Me.boxOfStuff.containersToShowInTutorial.AddRange(item.AcceptableIds);
						else
							GUIKitchen.Me.boxOfStuff.containersToShowInTutorial.RemoveAll(x => item.AcceptableIds.Contains(x));
						break;
					case QIBuyTarget.Tool:
						if (active)
							GUIKitchen.Me.boxOfStuff.toolsToShowInTutorial.AddRange(item.AcceptableIds);
						else
							GUIKitchen.Me.boxOfStuff.toolsToShowInTutorial.RemoveAll(x => item.AcceptableIds.Contains(x));
						break;
				}
			}
		}
	}
}
