/*
 * Quest condition for the player putting down whatever they hold.
 */
using UnityEngine;

namespace CS.Quests
{
	public class CSQCEmptyHands : CSQuestCondition
	{	
		[SerializeField]
		private string questId = "quest_empty_hands";

		[SerializeField]
		private bool createQuest = true;

		public override void Apply()
		{
			base.Apply();
			if (createQuest)
				createdQuests.Add(QuestsPanel.Me.ReportQuestEmptyHands(TargetStep, questId));
		}

		public override bool Check()
		{
			// When no quest is reported, the condition reads the player's held object directly and
			// passes when it is null.
			return createQuest ? base.Check() : Player.Me.ActiveMovable == null;
		}
	}
}
