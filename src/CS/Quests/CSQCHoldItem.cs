/*
 * Quest condition for holding one of the accepted objects. With createQuest set, it reports a
 * pick-item quest and leaves the verdict to the base check. Otherwise it inspects the player's
 * active movable itself: it casts the movable to the class for objectType and matches its id
 * against acceptedObjectIds.
 */
using System;
using LanleTix;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace CS.Quests
{
	public class CSQCHoldItem : CSQuestCondition
	{
		[SerializeField]
		private bool createQuest = true;

		[SerializeField]
		private ObjectType objectType;

		[SerializeField]
		private List<int> acceptedObjectIds;

		public override void Apply()
		{
			base.Apply();
			if (createQuest)
				createdQuests.Add(QuestsPanel.Me.ReportQuestPickItem(TargetStep, objectType, acceptedObjectIds));
		}

		public override bool Check()
		{
			if (createQuest)
				return base.Check();
			else
				return CheckHeldItem(Player.Me.ActiveMovable);
		}

		private bool CheckHeldItem(IMovable movable)
		{
			// When movable.IsNull() is true, the check fails at once.
			if (movable.IsNull())
				return false;
			bool isKeeping = false;

			switch (objectType)
			{
				case ObjectType.Product:
					var product = movable as Product;
					// A product must also have a group, and a product part must have stats, before
					// its ID is matched.
					if (product != null && product.group != null && acceptedObjectIds.Contains(product.ID))
						isKeeping = true;
					break;
				case ObjectType.ProductPart:
					var pp = movable as ProductPart;
					if (pp != null && pp.stats != null && acceptedObjectIds.Contains(pp.ID))
						isKeeping = true;
					break;
				case ObjectType.Container:
					var c = movable as Container;
					if (c != null && acceptedObjectIds.Contains(c.id))
						isKeeping = true;
					break;
				case ObjectType.MovableTool:
					var mt = movable as MovableTool;
					if (mt != null && acceptedObjectIds.Contains(mt.id))
						isKeeping = true;
					break;
				case ObjectType.BoxOfStuff:
					var box = movable as BoxOfStuff;
					if (box != null && acceptedObjectIds.Contains(box.id))
						isKeeping = true;
					break;
				case ObjectType.DummyMovable:
					var dumy = movable as DummyMovable;
					if (dumy != null && acceptedObjectIds.Contains(dumy.id))
						isKeeping = true;
					break;
				case ObjectType.UniqueClickable:
					var clk = movable as Clickable;
					// Unique clickables are matched by UniqueTutorialId rather than by an id
					// field.
					if (clk != null && acceptedObjectIds.Contains(clk.UniqueTutorialId))
						isKeeping = true;
					break;
			}
			// Any other objectType, or a held object of another class, leaves isKeeping false.
			return isKeeping;
		}
	}
}
