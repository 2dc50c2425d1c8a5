/*
 * Quest condition that passes when a matching object enters this object's trigger. Apply reports a
 * standard or move-to quest, Start records the matching objects already in the scene, and
 * OnTriggerEnter sets the flag that Check returns. On a match, Finish raises OnFinish if it has
 * subscribers and otherwise finishes the quests. The flag is never cleared, so the condition stays
 * met once reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.Quests
{
	public class CSQCObjectInArea : CSQuestCondition
	{
		public event Action OnFinish;

		/// <summary>
		/// When true, any collider whose parent matches objectType and objectIds counts. When
		/// false, only colliders of the objects recorded in Start count.
		/// </summary>
		[SerializeField]
		private bool useContinousCheck;

		public ObjectType objectType;
		public List<int> objectIds;

		private Collider collider;

		private bool properObjectInArea;

		public List<UnityEngine.Component> selectedObjects;

		public bool createStandardQuest;
		public bool dontCreateQuest;

		public string[] textIds;
		public string targetId;

		public override void Apply()
		{
			base.Apply();
			// No quest is reported when there is no quests panel or when dontCreateQuest is set.
			// Otherwise createStandardQuest chooses between the standard text quest and the
			// move-to quest.
			if (QuestsPanel.Me != null && !dontCreateQuest)
			{
				if (createStandardQuest)
					createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, textIds, new string[] { targetId }));
				else
					createdQuests.Add(QuestsPanel.Me.ReportQuestMoveTo(TargetStep, this));
			}
		}

		/// <summary>
		/// Returns the matching scene objects as Components. Any type other than the five listed
		/// returns null.
		/// </summary>
		protected List<UnityEngine.Component> ExistingObjects(ObjectType type)
		{
			switch (type)
			{
				case ObjectType.Product:
					return FindObjectsOfType<Product>().Where(x => objectIds.Contains(x.ID)).Select(x => x as UnityEngine.Component).ToList();
				case ObjectType.ProductPart:
					return FindObjectsOfType<ProductPart>().Where(x => objectIds.Contains(x.ID)).Select(x => x as UnityEngine.Component).ToList();
				case ObjectType.Container:
					return FindObjectsOfType<Container>().Where(x => objectIds.Contains(x.id)).Select(x => x as UnityEngine.Component).ToList();
				case ObjectType.MovableTool:
					return FindObjectsOfType<MovableTool>().Where(x => objectIds.Contains(x.id)).Select(x => x as UnityEngine.Component).ToList();
				case ObjectType.BoxOfStuff:
					return FindObjectsOfType<BoxOfStuff>().Where(x => objectIds.Contains(x.id)).Select(x => x as UnityEngine.Component).ToList();
				default:
					return null;
			}
		}

		/// <summary>
		/// The component is looked up in the parents of other, so a hit on a child collider still
		/// matches the object that owns it.
		/// </summary>
		protected bool ProperObject(ObjectType type, GameObject other)
		{
			switch (type)
			{
				case ObjectType.Product:
					var p = other.GetComponentInParent<Product>();
					return p != null && objectIds.Contains(p.ID);
				case ObjectType.ProductPart:
					var pp = other.GetComponentInParent<ProductPart>();
					return pp != null && objectIds.Contains(pp.ID);
				case ObjectType.Container:
					var c = other.GetComponentInParent<Container>();
					return c != null && objectIds.Contains(c.id);
				case ObjectType.MovableTool:
					var mt = other.GetComponentInParent<MovableTool>();
					return mt != null && objectIds.Contains(mt.id);
				case ObjectType.BoxOfStuff:
					var box = other.GetComponentInParent<BoxOfStuff>();
					return box != null && objectIds.Contains(box.id);
				default:
					return false;
			}
		}

		public override bool Check()
		{
			return properObjectInArea;
		}

		void Awake()
		{
			collider = GetComponentInChildren<Collider>();
		}

		void Start()
		{
			// The list is taken once, so objects that appear later are not in it.
			selectedObjects = ExistingObjects(objectType);
		}

		void OnTriggerEnter(Collider other)
		{
			if (useContinousCheck)
			{
				// Colliders that carry a CollisionPredictionController are skipped.
				if (other.GetComponent<CollisionPredictionController>() != null)
					return;
				// The object the player is holding does not count; it has to be let go inside the
				// area.
				if (ProperObject(objectType, other.gameObject) && Player.Me.ActiveMovable != other.GetComponentInParent<IClickable>())
				{
					Finish();
					properObjectInArea = true;
				}
			}
			else
			{
				foreach (UnityEngine.Component selected in selectedObjects)
				{
					// A collider of a recorded object counts whether or not the player holds it.
					if (selected.GetComponentsInChildren<Collider>().Contains(other))
					{
						Finish();
						properObjectInArea = true;
					}
				}
			}
		}

		private void Finish()
		{
			// When OnFinish has subscribers they take over, and FinishQuests is not called here.
			if (OnFinish != null)
				OnFinish();
			else
				FinishQuests();
		}
	}
}
