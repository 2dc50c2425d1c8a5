/*
 * Quest condition that reports a standard quest built from textIds and targetId and passes when a
 * listed door reaches the wanted state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.Quests
{
	public class CSQCDoorState: CSQuestCondition
	{
		[SerializeField]
		private List<int> doorIds;

		[SerializeField]
		private bool open;

		[SerializeField]
		private string[] textIds;

		[SerializeField]
		private string targetId;

		private bool done;

		public override void Apply()
		{
			base.Apply();
			createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, textIds, new string[] { targetId }));
		}

		public override bool Check()
		{
			// One matching door is enough. With doorIds [1, 2] and open set to true, opening door
			// 2 passes even while door 1 stays closed.
			if (Door.allDoors.Any(x => doorIds.Contains(x.id) && x.IsDoorOpened == open))
			{
				FinishQuests();
				return true;
			}
			return false;
		}
	}
}
