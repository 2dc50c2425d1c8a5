/*
 * Quest condition that reports one repair quest for each stand id; it does not override Check, so
 * the base check decides when it is met.
 */
using System.Collections.Generic;
using UnityEngine;
using CS.GUI;

namespace CS.Quests
{
	public class CSQCRepairStands : CSQuestCondition
	{
		[SerializeField]
		private List<int>	standsToRepair;

		public override void Apply()
		{
			base.Apply();
			foreach (int standId in standsToRepair)
				createdQuests.Add(QuestsPanel.Me.ReportQuestRepairStands(TargetStep, standId));
		}
	}
}
