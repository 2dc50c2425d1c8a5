/*
 * Quest condition that holds when every object in objectsToBeActive is itself active and every
 * object in objectsToBeInactive is not; when it holds, it finishes its quests.
 */
using CS.Quests;
using UnityEngine;

namespace CS.CookingSchool
{
	public class CSTFCGameObjectsActive : CSQuestCondition
	{
		[SerializeField] private GameObject[] objectsToBeActive;
		[SerializeField] private GameObject[] objectsToBeInactive;

		[SerializeField] private string[] textIds;
		[SerializeField] private string targetId;

		public override void Apply()
		{
			base.Apply();

			// An empty textIds array posts no quest, but Check still evaluates the objects.
			if (textIds.Length > 0)
				createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, textIds, targetId));
		}

		public override bool Check()
		{
			foreach(var obj in objectsToBeActive)
			{
				// activeSelf ignores parents, so an object counted as active here may still be
				// hidden by an inactive parent.
				if (!obj.activeSelf)
				{
					return false;
				}
			}
			foreach (var obj in objectsToBeInactive)
			{
				if (obj.activeSelf)
				{
					return false;
				}
			}
			FinishQuests();
			return true;
		}
	}
}
