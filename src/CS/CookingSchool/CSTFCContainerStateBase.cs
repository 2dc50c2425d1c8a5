/*
 * Base for conditions that hold if any tracked container passes a per-container test, which
 * subclasses supply by overriding Check(Container). Start gathers the scene containers whose id is
 * in acceptedContainers and subscribes to both buy events, so containers bought later join the
 * list. OnDestroy unsubscribes from both.
 */
using CS.GUI;
using CS.Quests;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCContainerStateBase : CSQuestCondition
	{
		public int[] acceptedContainers;

		List<Container> selectedContainers = new List<Container>();

		protected void Start()
		{
			GUIBoxOfStuff.OnBuy += UpdateContainers;
			Stack.OnBuy += UpdateContainers;

			selectedContainers = FindObjectsOfType<Container>().Where(x => acceptedContainers.Contains(x.id)).ToList();
		}

		public virtual bool Check(Container c)
		{
			return false;
		}

		public override void Apply()
		{
			base.Apply();
		}

		public override bool Check()
		{
			var result = false;

			foreach(var container in selectedContainers)
			{
				if(container != null)
				{
					// Results are combined by OR: one passing container is enough, and an empty
					// list gives false. The null check also skips containers that have been
					// destroyed.
					result |= Check(container);
				}
			}

			return result;

		}

		void OnDestroy()
		{
			GUIBoxOfStuff.OnBuy -= UpdateContainers;
			Stack.OnBuy -= UpdateContainers;
		}

		void UpdateContainers(Clickable c)
		{
			// Only bought items that are containers with an accepted id are tracked.
			var container = c as Container;
			if (container != null && acceptedContainers.Contains(container.id))
			{
				selectedContainers.Add(container);
			}
		}
	}
}
